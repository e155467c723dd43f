using TortaZa.ViewModels.Presentations;
using TortaZa.Views.Presentations.Page.Customize;

namespace TortaZa.ViewModels.Forms.Menus
{
    /// <summary>
    /// The page of the mark colours.
    /// </summary>
    public class ThemeColorSelectorViewModel : PageViewModel<ColorSelectorView>
    {
    }
}
