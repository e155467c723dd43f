using TortaZa.Views.Presentations.Page.Sys;

namespace TortaZa.ViewModels.Presentations.Page.Sys
{
    /// <summary>
    /// The page that switches the industry edition.
    /// </summary>
    public class SwitchIndustriesViewModel : PageViewModel<SwitchIndustriesView>
    {
    }
}
