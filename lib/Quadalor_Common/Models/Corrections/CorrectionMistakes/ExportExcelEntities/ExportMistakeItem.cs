using Quadalor_Common.Models.Corrections.CorrectionMistakes.MistakeTypes;

namespace Quadalor_Common.Models.Corrections.CorrectionMistakes.ExportExcelEntities
{
    /// <summary>
    /// One row of the exported mistake list, as the service takes it.
    /// </summary>
    public class ExportMistakeItem
    {
        public string context { get; set; }

        public string word { get; set; }

        public string page { get; set; }

        public string wordHtml { get; set; }

        public string[] suggest { get; set; }

        public int handle_status { get; set; }

        public int position { get; set; }

        public MistakeType type { get; set; }

        public string contextInfo { get; set; }

        public int um_error_level { get; set; }
    }
}
