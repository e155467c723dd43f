using TortaZa.Views.Presentations.Page.Account;

namespace TortaZa.ViewModels.Presentations.Page.Account
{
    /// <summary>
    /// The page that asks to confirm an upgrade, under the given title.
    /// </summary>
    public class UpgradeConfirmViewModel : PageViewModel<UpgradeConfirmView>
    {
        public string Title { get; set; }
    }
}
