/*
 * Code-behind for a polish-success page that creates its view model, binds it as the DataContext,
 * and then gives it this control and the host window.
 */
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Polish;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.Polish
{
    /// <summary>
    /// PolishSuccessView.xaml 的交互逻辑
    /// </summary>
    public partial class PolishSuccessView : UserControl
    {
        public PolishSuccessViewModel ViewModel;

        public PolishSuccessView(BaseWindow window)
        {
            InitializeComponent();
            ViewModel = new PolishSuccessViewModel();
            // DataContext is assigned before Control and Host, so the view model is already bound
            // when they are set.
            DataContext = ViewModel;
            ViewModel.Control = this;
            ViewModel.Host = window;
        }
    }
}
