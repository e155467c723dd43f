/*
 * Code-behind for the page shown while a correction runs: the chosen correction type goes to the
 * view model, which is bound as the DataContext.
 */
using System.Windows.Controls;
using Quadalor_Common.Definitions;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Correct;

namespace TortaZa.Views.Presentations.Page.Correct
{
    /// <summary>
    /// CorrectingView.xaml 的交互逻辑
    /// </summary>
    public partial class CorrectingView : UserControl
    {
        /// <summary>
        /// The field is public, so the code that creates the page can reach the view model
        /// directly.
        /// </summary>
        public CorrectingViewModel ViewModel;

        /// <summary>
        /// If the caller passes no correction type, CorrectTypes.Basic is used.
        /// </summary>
        public CorrectingView(BaseWindow window, CorrectTypes correctType = CorrectTypes.Basic)
        {
            InitializeComponent();
            ViewModel = new CorrectingViewModel
            {
                Control = this,
                Host = window,
                CorrectTypes = correctType
            };
            DataContext = ViewModel;
        }
    }
}
