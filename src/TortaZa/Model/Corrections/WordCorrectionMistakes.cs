using System.Drawing;
using TortaZa.Model.HostApplications;

namespace TortaZa.Model.Corrections
{
    /// <summary>
    /// A change that polishing proposes.
    /// </summary>
    public class WordAIPolishCorrectionMistake : WordCorrectionMistake
    {
    }

    /// <summary>
    /// An important note of the check, listed apart from the mistakes.
    /// </summary>
    public class WordSpeechCorrectionMistake : WordCorrectionMistake
    {
    }

    /// <summary>
    /// A wrong formula, with its picture and that of the corrected formula.
    /// </summary>
    public class WordFormulaCorrectionMistake : WordCorrectionMistake
    {
        public string FileHash { get; set; }

        public Image OriginalFormula { get; set; }

        public Image CorrectedFormula { get; set; }
    }

    /// <summary>
    /// A numbering mistake of the format check.
    /// </summary>
    public class WordChartCorrectionMistake : WordCorrectionMistake
    {
    }

    /// <summary>
    /// A reference mistake of the format check.
    /// </summary>
    public class WordLiteratureCorrectionMistake : WordCorrectionMistake
    {
    }

    /// <summary>
    /// A chapter (heading) mistake of the format check, with the heading's place in the outline.
    /// </summary>
    public class WordChapterCorrectionMistake : WordCorrectionMistake
    {
        public int outlineLevel { get; set; }

        public int pageNum { get; set; }

        public int nodeId { get; set; }

        public int parentId { get; set; }
    }

    /// <summary>
    /// A footnote or endnote mistake of the format check.
    /// </summary>
    public class WordNoteCorrectionMistake : WordCorrectionMistake
    {
        public int pageNum { get; set; }
    }
}
