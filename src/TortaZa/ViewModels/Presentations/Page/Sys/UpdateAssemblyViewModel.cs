using TortaZa.Views.Presentations.Page.Sys;

namespace TortaZa.ViewModels.Presentations.Page.Sys
{
    /// <summary>
    /// The page that updates the add-in.
    /// </summary>
    public class UpdateAssemblyViewModel : PageViewModel<UpdateAssemblyView>
    {
    }
}
