using TortaZa.Views.Presentations.Page.Account;

namespace TortaZa.ViewModels.Presentations.Page.Account
{
    /// <summary>
    /// The page of the editions to upgrade to. Closing it accepts the dialog.
    /// </summary>
    public class UpgradeLevelViewModel : PageViewModel<UpgradeLevelView>
    {
        protected override void DoClose()
        {
            Host.DialogResult = true;
            Host.Close();
        }
    }
}
