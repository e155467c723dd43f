/*
 * Code-behind for the page that starts polishing: it builds a view model that holds this control
 * and the host window, then makes it the DataContext.
 */
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Polish;

namespace TortaZa.Views.Presentations.Page.Polish
{
    /// <summary>
    /// StartPolishView.xaml 的交互逻辑
    /// </summary>
    public partial class StartPolishView : UserControl
    {
        /// <summary>
        /// This is a public field, so callers can reach the view model after the page is built.
        /// </summary>
        public StartPolishViewModel ViewModel;

        public StartPolishView(BaseWindow window)
        {
            InitializeComponent();
            ViewModel = new StartPolishViewModel
            {
                Control = this,
                Host = window
            };
            DataContext = ViewModel;
        }
    }
}
