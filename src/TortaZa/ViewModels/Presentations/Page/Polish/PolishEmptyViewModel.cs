using TortaZa.Views.Presentations.Page.Polish;

namespace TortaZa.ViewModels.Presentations.Page.Polish
{
    /// <summary>
    /// The end of a polish that found nothing to change.
    /// </summary>
    public class PolishEmptyViewModel : PageViewModel<PolishEmptyView>
    {
    }
}
