/*
 * Enumerations shared by the pane models and the service data. Some carry explicit numbers that
 * other values must match. MistakeCategoryTypes is compared with a finding's Confidence.
 * MistakeTypeAbilities holds ability ids that the type trees also store.
 */
namespace Quadalor_Common.Definitions
{
    /// <summary>
    /// Mistake levels (the confidence of a finding); 999 is the corrected view.
    /// </summary>
    public enum MistakeCategoryTypes
    {
        /// <summary>
        /// All is the default value, and DispatchMarkMistake treats it as matching every
        /// confidence.
        /// </summary>
        All = 0,
        HighLevel = 1,
        MediumLevel = 2,
        LowLevel = 3,
        CustomCorrection = 4,
        RiskLevel = 5,
        /// <summary>
        /// Set apart from the levels 0 to 5, so a level filter on a finding's Confidence never
        /// equals it by chance.
        /// </summary>
        Correction = 999
    }

    public enum TaskPanelStatusEum
    {
        /// <summary>
        /// The base page only ever sets Undone or Done; the other states are left to subclasses.
        /// </summary>
        Undone,
        Done,
        FoundMistakes,
        NoMistakes,
        Error
    }

    public enum CorrectionTaskPanelSubdivides
    {
        ALL,
        WordSpellingPunctuation,
        AIPolish,
        WordFormula
    }

    public enum SelectMistakeSource
    {
        /// <summary>
        /// Direct is the default source of the page's step and select methods; the base methods
        /// take it but do not branch on it.
        /// </summary>
        Direct,
        MouseClick,
        Document
    }

    public enum CorrectTypes
    {
        Basic,
        NewLogicType
    }

    public enum HostProducts
    {
        Word
    }

    public enum AddinHost
    {
        Word,
        Excel
    }

    public enum AppdataResourceTypes
    {
        AMS,
        Fsc,
        Word_Formula
    }

    public enum Environments
    {
        Development,
        Production
    }

    public enum MediumLines
    {
        Online,
        CorrectionLocal,
        LocalConcurrent
    }

    public enum UpgradeBranches
    {
        通用,
        Interior
    }

    public enum HighAccuracyOrFullItem
    {
        Default,
        Minute,
        Overall
    }

    /// <summary>
    /// Ability ids that the service and the type trees share.
    /// </summary>
    public enum MistakeTypeAbilities
    {
        /// <summary>
        /// Explicit values, because CorrectionTypeModel.Ability and the ability ids of the service
        /// are compared with these numbers.
        /// </summary>
        公式 = 801,
        注释 = 802,
        脚注 = 803,
        尾注 = 804,
        标题文章处理 = 805,
        拼音校对 = 401,
        最小化修改 = 501,
        高速模式 = 601,
        精准模式 = 602
    }

    public enum FormulaImageCorrectionSources
    {
        Word,
        Word_Shape,
        Word_InlineShape,
        Word_WordTable
    }

    public enum ImageCorrectionType
    {
        Formula,
        OtherImage
    }

    public enum NoteTypes
    {
        Footnote,
        Endnote
    }

    public enum WordNoteLocations
    {
        PageFooter,
        ArticleEnd
    }

    public enum UserTypeEnum
    {
        Standard,
        Premium
    }

    /// <summary>
    /// How a mistake was handled, as the exported sheet reports it.
    /// </summary>
    public enum MistakeCorrectTypes
    {
        /// <summary>
        /// Unhandled is the default, and a reverted fix sets it back.
        /// </summary>
        Unhandled,
        Corrected,
        Ignored
    }
}
