/*
 * Code-behind for a user control that builds a PolishFailedViewModel, binds to it through
 * DataContext, and hands it this control and the host window.
 */
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Polish;
using TortaZa.Views.Presentations.Page.TaskPanel.ProofTask;

namespace TortaZa.Views.Presentations.Page.Polish
{
    /// <summary>
    /// PolishFailedView.xaml 的交互逻辑
    /// </summary>
    public partial class PolishFailedView : UserControl
    {
        public PolishFailedViewModel ViewModel;

        public PolishFailedView(BaseWindow window, string errorMsg)
        {
            InitializeComponent();
            ViewModel = new PolishFailedViewModel();
            this.DataContext = ViewModel;
            ViewModel.Control = this;
            ViewModel.Host = window;
            // The caller's error text is stored on the model as given; null or empty text is
            // passed through without a check.
            ViewModel.ErrorMessage = errorMsg;
        }
    }
}
