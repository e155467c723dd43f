using TortaZa.ViewModels.Presentations.Page.Export;
using Quadalor_Styles.Views.Presentations.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.Export
{
    /// <summary>
    /// ExportMistakeExcelView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportMistakeExcelView : UserControl
    {
        public ExportMistakeExcelViewModel ViewModel;
        
        /// <summary>
        /// filePath goes to the view model's constructor, so the target path is known before the
        /// export that the constructor starts reads it.
        /// </summary>
        public ExportMistakeExcelView(BaseWindow window, string filePath)
        {
            InitializeComponent();
            ViewModel = new ExportMistakeExcelViewModel(filePath)
            {
                Control = this,
                Host = window
            };
            DataContext = ViewModel;
        }
    }
}
