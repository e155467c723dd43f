using TortaZa.Views.Presentations.Page.Account;

namespace TortaZa.ViewModels.Presentations.Page.Account
{
    /// <summary>
    /// The internal users' sign-in page.
    /// </summary>
    public class InternalUserLoginViewModel : PageViewModel<InternalUserLoginView>
    {
    }
}
