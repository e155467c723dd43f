/*
 * Code-behind for a control that creates its view model with references to itself and the host
 * window, then uses that view model as its data context.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Account;

namespace TortaZa.Views.Presentations.Page.Account
{
    /// <summary>
    /// UpgradeDemonstrationView.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeDemonstrationView : UserControl
    {
        public UpgradeDemonstrationViewModel ViewModel { get; set; }
        public UpgradeDemonstrationView(BaseWindow window)
        {
            this.InitializeComponent();

            // Both references are set in the initializer before DataContext is assigned, so
            // bindings never see a view model without them.
            this.ViewModel = new UpgradeDemonstrationViewModel()
            {
                Control = this,
                Host = window,
            };
            this.DataContext = this.ViewModel;
        }
    }
}
