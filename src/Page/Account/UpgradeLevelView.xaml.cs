/*
 * Code-behind for a control that creates its view model with references to itself and the host
 * window, then makes it the data context for its bindings.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Account;

namespace TortaZa.Views.Presentations.Page.Account
{
    /// <summary>
    /// UpgradeLevelView.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeLevelView : UserControl
    {
        private UpgradeLevelViewModel viewModel;
        /// <summary>
        /// Replacing ViewModel through this setter does not change DataContext, which keeps the
        /// instance created in the constructor unless it is reassigned.
        /// </summary>
        public UpgradeLevelViewModel ViewModel { get => viewModel; set => viewModel = value; }

        public UpgradeLevelView(BaseWindow window)
        {
            this.InitializeComponent();
            this.ViewModel = new UpgradeLevelViewModel()
            {
                Control = this,
                Host = window
            };
            this.DataContext = this.ViewModel;
        }
    }
}
