/*
 * Code-behind for a correction-start control that creates its view model with references to itself
 * and the host window, then binds to it.
 */
using System.Windows;
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Correct;

namespace TortaZa.Views.Presentations.Page.Correct
{
    /// <summary>
    /// StartCorrectView.xaml 的交互逻辑
    /// </summary>
    public partial class StartCorrectView : UserControl
    {
        /// <summary>
        /// Public field set once in the constructor; it is the same object used as the data
        /// context.
        /// </summary>
        public StartCorrectViewModel ViewModel;
        public StartCorrectView(BaseWindow window)
        {
            InitializeComponent();

            this.ViewModel = new StartCorrectViewModel()
            {
                Control = this,
                Host = window
            };
            this.DataContext = this.ViewModel;
        }
    }
}
