using TortaZa.Views.Presentations.Page.Account;

namespace TortaZa.ViewModels.Presentations.Page.Account
{
    /// <summary>
    /// The sign-in page.
    /// </summary>
    public class UserLoginViewModel : PageViewModel<UserLoginView>
    {
    }
}
