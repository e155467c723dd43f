/*
 * Code-behind for a correction-failure page that passes the caller's error text to its view model
 * and binds that view model as the DataContext.
 */
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Correct;

namespace TortaZa.Views.Presentations.Page.Correct
{
    /// <summary>
    /// CorrectionFailedView.xaml 的交互逻辑
    /// </summary>
    public partial class CorrectionFailedView : UserControl
    {
        public CorrectionFailedViewModel ViewModel;

        public CorrectionFailedView(BaseWindow window, string errorMsg)
        {
            InitializeComponent();
            // DataContext is assigned before Control, Host and ErrorMessage, so these three are
            // set on an object that is already bound.
            ViewModel = new CorrectionFailedViewModel();
            DataContext = ViewModel;
            ViewModel.Control = this;
            ViewModel.Host = window;
            // errorMsg is stored as it was passed in, with no check for null or empty text.
            ViewModel.ErrorMessage = errorMsg;
        }
    }
}
