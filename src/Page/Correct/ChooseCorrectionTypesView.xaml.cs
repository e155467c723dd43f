/*
 * Code-behind for a correction-type selection page: it creates its view model, gives it this
 * control and the host window, and makes it the binding source.
 */
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Correct;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.Correct
{
    /// <summary>
    /// ChooseCorrectionTypesView.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseCorrectionTypesView : UserControl
    {
        private ChooseCorrectionTypesViewModel ViewModel { get; set; }

        public ChooseCorrectionTypesView(BaseWindow window)
        {
            InitializeComponent();
            // The view model is private, so this page's bindings are its only consumers.
            ViewModel = new ChooseCorrectionTypesViewModel()
            {
                Control = this,
                Host = window
            };
            DataContext = ViewModel;
        }
    }
}
