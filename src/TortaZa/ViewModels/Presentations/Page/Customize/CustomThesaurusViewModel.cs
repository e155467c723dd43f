using TortaZa.Views.Presentations.Page.Customize;

namespace TortaZa.ViewModels.Presentations.Page.Customize
{
    /// <summary>
    /// The page of the user's own thesaurus.
    /// </summary>
    public class CustomThesaurusViewModel : PageViewModel<CustomThesaurusView>
    {
    }
}
