/*
 * Code-behind for a confirmation control that builds its view model from the host window and a
 * caller-supplied title, adds a reference back to itself, and binds to it.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Account;

namespace TortaZa.Views.Presentations.Page.Account
{
    /// <summary>
    /// UpgradeConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeConfirmView : UserControl
    {
        public UpgradeConfirmViewModel ViewModel { get; set; }
        public UpgradeConfirmView(BaseWindow window,string title)
        {
            this.InitializeComponent();

            // Control, Host and Title are all assigned before the view model becomes the data
            // context, so bindings first see them set.
            this.ViewModel = new UpgradeConfirmViewModel()
            {
                Control = this,
                Host = window,
                Title=title
            };
            this.DataContext = this.ViewModel;
        }
    }
}
