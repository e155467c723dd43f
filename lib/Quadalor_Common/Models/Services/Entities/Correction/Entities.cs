/*
 * Request and answer shapes of the correction service. CorrectBriefResult extends ApiResult with
 * the lists of findings and notes and, for an asynchronous task, its id. The picture-formula
 * request groups one item per image, and each item carries its encoded picture, its start and end
 * positions, a hash, and its image kind and source.
 */
using System.Collections.Generic;
using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Corrections;

namespace Quadalor_Common.Models.Services.Entities.Correction
{
    /// <summary>
    /// The answer of a check: the findings, the notes, and for an asynchronous task its id.
    /// </summary>
    public class CorrectBriefResult : ApiResult
    {
        /// <summary>
        /// Both lists start empty, so a reply that omits them still reads as an empty list and not
        /// as null.
        /// </summary>
        public List<CorrectionMistake> checklist { get; set; } = new List<CorrectionMistake>();

        public List<CorrectionMistake> importantnote { get; set; } = new List<CorrectionMistake>();

        public bool? async { get; set; }

        public string task_id { get; set; }
    }

    public class PictureFormulaCorrectionRequestEntity
    {
        public string transactionId { get; set; }

        public List<PictureFormulaCorrectionItemEntity> listFormulaCheckItemReqDTO { get; set; } = new List<PictureFormulaCorrectionItemEntity>();
    }

    public class PictureFormulaCorrectionItemEntity
    {
        public string base64Image { get; set; }

        public int StartPosition { get; set; }

        public int EndPosition { get; set; }

        public string hash { get; set; }

        public ImageCorrectionType imageType { get; set; }

        public FormulaImageCorrectionSources Source { get; set; }
    }
}
