/*
 * Ties a correction mistake to a Word range. InitRange builds that range in the active document
 * from the stored positions. The overrides then check coverage, mark, unmark, replace and select
 * through the range, and each does nothing, or falls back to the base, while no range is stored.
 * Marking picks the theme colour of the mistake's level and draws a wavy underline in that colour.
 */
using System;
using System.Globalization;
using Microsoft.Office.Interop.Word;
using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Corrections;
using TortaZa.Helpers.AppConfigs;

namespace TortaZa.Model.HostApplications
{
    /// <summary>
    /// A mistake in a Word document: it marks, replaces and selects its range.
    /// </summary>
    public class WordCorrectionMistake : CorrectionMistake
    {
        /// <summary>
        /// Read anew on each use; null when the first stored range is missing or is not a Word
        /// Range.
        /// </summary>
        protected Range Range => GetFirstRange() as Range;

        public override void InitRange(AddinHost host)
        {
            Document document = Globals.ThisAddIn?.GetActiveDocumentAssembly()?.CurrentDocument;
            // A range is built only when none is stored yet and a document is open, so an existing
            // range is kept.
            if (Range == null && document != null)
            {
                SetRanges(new Type[] { typeof(Range) }, new object[] { document.Range(PositionStart, PositionEnd) });
            }
        }

        protected override bool Covers(int start, int end)
        {
            // Containment is inclusive at both ends, e.g. a range 10–20 covers 12–20 but not 9–15.
            return Range == null ? base.Covers(start, end) : Range.Start <= start && end <= Range.End;
        }

        /// <summary>
        /// Underlines the range in the colour of the mistake's level, unless that level is
        /// switched off.
        /// </summary>
        protected override void MarkMistake(AddinHost host)
        {
            SettingItem color = GetLevelColor(App.Setting.Custom.Theme, Confidence);
            // A level with no colour, or with its colour switched off, clears any earlier marks
            // instead of marking.
            if (Range == null || color == null || !color.Enabled)
            {
                UnmarkMistake();
                return;
            }
            Range.Font.Underline = WdUnderline.wdUnderlineWavy;
            Range.Font.UnderlineColor = ToWdColor(color.Values);
        }

        public override void UnmarkMistake()
        {
            if (Range != null)
            {
                Range.Font.Shading.BackgroundPatternColor = WdColor.wdColorAutomatic;
                Range.Font.UnderlineColor = WdColor.wdColorAutomatic;
                Range.Font.Underline = WdUnderline.wdUnderlineNone;
            }
        }

        protected override void ReplaceText(string text)
        {
            if (Range != null)
            {
                Range.Text = text;
            }
        }

        protected override void SelectRange()
        {
            Range?.Select();
        }

        /// <summary>
        /// MediumLevel maps to the Normal colour; any level not listed gives null and so no mark.
        /// </summary>
        private static SettingItem GetLevelColor(ThemeSetting theme, MistakeCategoryTypes level)
        {
            switch (level)
            {
                case MistakeCategoryTypes.HighLevel:
                    return theme.HighMistakeLevelColor;
                case MistakeCategoryTypes.MediumLevel:
                    return theme.NormalMistakeLevelColor;
                case MistakeCategoryTypes.LowLevel:
                    return theme.LowMistakeLevelColor;
                case MistakeCategoryTypes.CustomCorrection:
                    return theme.CustomMistakeLevelColor;
                case MistakeCategoryTypes.RiskLevel:
                    return theme.RiskMistakeLevelColor;
                default:
                    return null;
            }
        }

        /// <summary>
        /// "#RRGGBB" as Word's colour value, which holds blue, green and red from high to low.
        /// </summary>
        private static WdColor ToWdColor(string color)
        {
            // "#FF8000" parses to 0xFF8000, and swapping the outer bytes gives 0x0080FF in Word's
            // order. A value that is not hex throws a FormatException.
            int rgb = int.Parse(color.TrimStart('#'), NumberStyles.HexNumber);
            return (WdColor)(((rgb & 0xFF) << 16) | (rgb & 0xFF00) | ((rgb >> 16) & 0xFF));
        }
    }
}
