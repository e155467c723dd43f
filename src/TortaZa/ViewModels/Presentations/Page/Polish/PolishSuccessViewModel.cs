using TortaZa.Views.Presentations.Page.Polish;

namespace TortaZa.ViewModels.Presentations.Page.Polish
{
    /// <summary>
    /// The end of a polish that found changes: they are in the pane.
    /// </summary>
    public class PolishSuccessViewModel : PageViewModel<PolishSuccessView>
    {
    }
}
