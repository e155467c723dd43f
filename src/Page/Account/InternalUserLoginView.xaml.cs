/*
 * Code-behind for a login control that, given a host window, creates its view model, makes it the
 * data context and gives it references to both this control and the window.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.Helpers.AppConfigs;
using TortaZa.ViewModels.Presentations.Page.Account;

namespace TortaZa.Views.Presentations.Page.Account
{
    /// <summary>
    /// InternalUserLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class InternalUserLoginView : UserControl
    {
        private InternalUserLoginViewModel viewModel;
        public InternalUserLoginViewModel ViewModel { get => viewModel; set => viewModel = value; }
        public InternalUserLoginView(BaseWindow window)
        {
            this.InitializeComponent();
            this.ViewModel = new InternalUserLoginViewModel();
            this.DataContext = this.ViewModel;
            this.ViewModel.Control = this;
            this.ViewModel.Host = window;
        }

        /// <summary>
        /// Only loads the layout: ViewModel stays null and no data context is set, so any code
        /// reading ViewModel after this constructor must handle null.
        /// </summary>
        public InternalUserLoginView()
        {
            this.InitializeComponent();
        }

    }
}
