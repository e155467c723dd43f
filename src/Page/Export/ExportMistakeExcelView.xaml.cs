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
        /// filePath is stored as FullPath inside the initializer, so the target path is already
        /// known when DataContext is assigned and bindings first run.
        /// </summary>
        public ExportMistakeExcelView(BaseWindow window, string filePath)
        {
            InitializeComponent();
            ViewModel = new ExportMistakeExcelViewModel
            {
                Control = this,
                Host = window,
                FullPath = filePath
            };
            DataContext = ViewModel;
        }
    }
}
