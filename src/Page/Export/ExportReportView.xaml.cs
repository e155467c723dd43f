/*
 * Code-behind for a report export page: the target path and the host window go to a new view
 * model, which is then bound as the DataContext.
 */
using TortaZa.ViewModels.Presentations.Page.Export;
using Quadalor_Styles.Views.Presentations.Windows;
using System.Windows.Controls;

namespace TortaZa.Views.Presentations.Page.Export
{
    /// <summary>
    /// ExportReportView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportReportView : UserControl
    {
        public ExportReportViewModel ViewModel;
        
        public ExportReportView(BaseWindow window,string filePath)
        {
            InitializeComponent();
            // filePath is stored as FullPath through the object initializer, so it is assigned
            // only after the view model's constructor has finished.
            ViewModel = new ExportReportViewModel {
                Control = this,
                Host = window,
                FullPath = filePath
            };
            DataContext = ViewModel;
        }
    }
}
