/*
 * Code-behind for a user control that creates its own PolishEmptyViewModel and makes it the
 * DataContext for bindings.
 */
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Polish;
using TortaZa.Views.Presentations.Page.TaskPanel.ProofTask;

namespace TortaZa.Views.Presentations.Page.Polish
{
    /// <summary>
    /// PolishEmptyView.xaml 的交互逻辑
    /// </summary>
    public partial class PolishEmptyView : UserControl
    {
        public PolishEmptyViewModel ViewModel;

        public PolishEmptyView(BaseWindow window)
        {
            InitializeComponent();
            ViewModel = new PolishEmptyViewModel();
            this.DataContext = ViewModel;
            // The model gets references back to this control and to the host window passed in.
            ViewModel.Control = this;
            ViewModel.Host = window;
        }
    }
}
