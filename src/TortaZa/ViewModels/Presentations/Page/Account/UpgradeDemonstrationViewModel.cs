using TortaZa.Views.Presentations.Page.Account;

namespace TortaZa.ViewModels.Presentations.Page.Account
{
    /// <summary>
    /// The page that shows what an upgrade brings.
    /// </summary>
    public class UpgradeDemonstrationViewModel : PageViewModel<UpgradeDemonstrationView>
    {
    }
}
