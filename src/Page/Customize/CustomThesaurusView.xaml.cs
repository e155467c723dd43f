/*
 * Code-behind for the custom thesaurus page, which binds a new view model as the DataContext after
 * it is given the host window and this control.
 */
using System.Windows.Controls;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.ViewModels.Presentations.Page.Customize;

namespace TortaZa.Views.Presentations.Page.Customize
{
    /// <summary>
    /// CustomThesaurusView.xaml 的交互逻辑
    /// </summary>
    public partial class CustomThesaurusView : UserControl
    {

        /// <summary>
        /// The public setter lets other code replace the view model, but the DataContext is not
        /// updated to match.
        /// </summary>
        public CustomThesaurusViewModel ViewModel { get; set; }

        /// <summary>
        /// This constructor takes a MainWindowV00 and passes it as Host, while the other pages here
        /// take a BaseWindow.
        /// </summary>
        public CustomThesaurusView(MainWindowV00 window)
        {
            InitializeComponent();
            
            ViewModel = new CustomThesaurusViewModel();
            ViewModel.Host = window;
            ViewModel.Control = this;
            DataContext = ViewModel;
        }

        
    }
}
