using TortaZa.Views.Presentations.Page.Export;

namespace TortaZa.ViewModels.Presentations.Page.Export
{
    /// <summary>
    /// The page that exports the check report to FullPath.
    /// </summary>
    public class ExportReportViewModel : PageViewModel<ExportReportView>
    {
        public string FullPath { get; set; }
    }
}
