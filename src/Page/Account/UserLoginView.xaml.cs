/*
 * Code-behind for a login control with two constructors; each creates a view model, makes it the
 * data context and gives it a reference to the control, and only one also passes a host window.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.Helpers;
using TortaZa.Helpers.AppConfigs;
using TortaZa.ViewModels.Presentations.Page.Account;

namespace TortaZa.Views.Presentations.Page.Account
{
    /// <summary>
    /// UserLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class UserLoginView : UserControl
    {
        /// <summary>
        /// Host is not assigned here, so view-model code that needs the window works only when the
        /// control is built through the window overload.
        /// </summary>
        public UserLoginView()
        {
            this.InitializeComponent();
            this.ViewModel = new UserLoginViewModel();
            this.DataContext = this.ViewModel;
            this.ViewModel.Control = this;

        }

        public UserLoginView(BaseWindow window)
        {
            this.InitializeComponent();
            this.ViewModel = new UserLoginViewModel();
            this.DataContext = this.ViewModel;
            this.ViewModel.Control = this;
            this.ViewModel.Host = window;
        }

        public UserLoginViewModel ViewModel { get; set; }
    }
}
