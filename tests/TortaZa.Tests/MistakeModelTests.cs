/*
 * Checks the Word mistake model on small in-memory documents. The `Mistake` helper builds a
 * mistake at a character offset and binds it to the matching two-character range, and `Row` merges
 * several of these into one row. The tests fix and unfix text, underline by level and type, step
 * through and fix merged occurrences, revert one occurrence of a fixed row, and find the
 * occurrence under a position. The last test selects leaves of a cloned correction-type tree and
 * reads their abilities.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Corrections;
using Quadalor_Common.Models.Corrections.CorrectionMistakes;
using Quadalor_Common.Models.Corrections.CorrectionMistakes.MistakeTypes;
using Quadalor_Common.Models.Events;
using TortaZa.Model.HostApplications;
using Xunit;

namespace TortaZa.Tests
{
    public class MistakeModelTests
    {
        /// <summary>
        /// Every mistake built here spans two characters starting at `start`, with type belongId
        /// 101 and "安装" as its only suggestion. The tests filter marks by the string "101" so that
        /// they match this type.
        /// </summary>
        private static WordCorrectionMistake Mistake(Document document, int start, MistakeCategoryTypes level = MistakeCategoryTypes.HighLevel)
        {
            WordCorrectionMistake mistake = new WordCorrectionMistake
            {
                PositionStart = start,
                PositionEnd = start + 2,
                Word = "按装",
                WordHtml = "按装",
                Confidence = level,
                Type = new MistakeType { id = 1, belongId = 101 },
                Suggestions = new List<CorrectionMistakeSuggestion> { new CorrectionMistakeSuggestion("安装", 1) }
            };
            // The range is what fixes and underlines act on, so it must cover the same characters
            // as `PositionStart` and `PositionEnd`.
            mistake.SetRanges(new Type[] { typeof(Range) }, new object[] { document.Range(start, start + 2) });
            return mistake;
        }

        /// <summary>
        /// A merged row as the pane makes it: a clone of the first occurrence holding them all.
        /// </summary>
        private static WordCorrectionMistake Row(params WordCorrectionMistake[] occurrences)
        {
            WordCorrectionMistake row = occurrences[0].Clone<WordCorrectionMistake>();
            foreach (WordCorrectionMistake occurrence in occurrences)
            {
                // The loop also adds the first occurrence, so the row holds every passed mistake
                // as an occurrence, not only the ones after the first.
                row.AddMistake(occurrence);
            }
            return row;
        }

        [Fact]
        public void FixPutsTheSuggestionInPlaceAndFixingAgainPutsTheWordBack()
        {
            Document document = new Document("fix.docx", "我们按装了软件");
            WordCorrectionMistake mistake = Mistake(document, 2);
            List<CorrectionMistakeModifiedEvents> events = new List<CorrectionMistakeModifiedEvents>();
            mistake.ModifiedEventPublisher.CorrectionMistakeModified += (m, e) => events.Add(e);

            // The first call puts the suggestion in place of "按装". The second call on the same
            // mistake restores the original word and leaves `IsCorrect` false.
            mistake.FixMistakes();
            string fixedText = document.Content.Text;
            mistake.FixMistakes();

            Assert.Equal("我们安装了软件\r", fixedText);
            Assert.Equal("我们按装了软件\r", document.Content.Text);
            Assert.False(mistake.IsCorrect);
            // Each call raises exactly one modified event: the replace event for the fix, then the
            // unfix event.
            Assert.Equal(new List<CorrectionMistakeModifiedEvents> { CorrectionMistakeModifiedEvents.SelectedReplaceSuggestion, CorrectionMistakeModifiedEvents.UnfixMistake }, events);
        }

        [Fact]
        public void MarksTakeTheLevelColourAndFollowTheSelectedTypesAndLevel()
        {
            Document document = new Document("mark.docx", "我们按装了软件");
            WordCorrectionMistake mistake = Mistake(document, 2);
            Range range = (Range)mistake.GetFirstRange();

            // Type "101" matches the mistake's belongId and the level filter is All, so the range
            // gets a wavy underline in the high-level colour and `IsShow` is set.
            mistake.DispatchMarkMistake(MistakeCategoryTypes.All, new[] { "101" }, false, AddinHost.Word);
            WdColor marked = range.Font.UnderlineColor;
            WdUnderline underline = range.Font.Underline;
            bool shown = mistake.IsShow;
            // With only type "201" selected, the mistake no longer matches, so its underline is
            // removed and `IsShow` turns false.
            mistake.DispatchMarkMistake(MistakeCategoryTypes.All, new[] { "201" }, false, AddinHost.Word);
            WdUnderline otherType = range.Font.Underline;
            bool shownForOtherType = mistake.IsShow;
            // Type "101" is selected again, but the filter is now MediumLevel and the mistake is
            // HighLevel, so the underline stays off.
            mistake.DispatchMarkMistake(MistakeCategoryTypes.MediumLevel, new[] { "101" }, false, AddinHost.Word);

            // The high level's colour is #E53935: Word keeps it as blue, green, red.
            Assert.Equal((WdColor)0x3539E5, marked);
            Assert.Equal(WdUnderline.wdUnderlineWavy, underline);
            Assert.Equal(WdUnderline.wdUnderlineNone, otherType);
            Assert.True(shown);
            Assert.False(shownForOtherType);
            Assert.Equal(WdUnderline.wdUnderlineNone, range.Font.Underline);
        }

        [Fact]
        public void MergedRowStepsThroughAndFixesAllItsOccurrences()
        {
            // Character offsets: "按装" sits at 0 to 2 and again at 5 to 7, with the comma at 3.
            Document document = new Document("merge.docx", "按装了，又按装了");
            WordCorrectionMistake first = Mistake(document, 0);
            WordCorrectionMistake second = Mistake(document, 5);
            WordCorrectionMistake row = Row(first, second);
            List<CorrectionMistakeModifiedEvents> events = new List<CorrectionMistakeModifiedEvents>();
            row.ModifiedEventPublisher.CorrectionMistakeModified += (m, e) => events.Add(e);

            // The row starts on its first occurrence, so one step selects the second occurrence,
            // from 5 to 7.
            row.NextMistake();
            Selection selection = document.ActiveWindow.Selection;
            int[] selected = { selection.Start, selection.End };
            // Fixing the row replaces the text of every occurrence and marks both the row and each
            // occurrence correct.
            row.FixMistakes();

            Assert.Equal(new[] { 5, 7 }, selected);
            Assert.Equal("安装了，又安装了\r", document.Content.Text);
            Assert.True(row.IsCorrect && first.IsCorrect && second.IsCorrect);
            Assert.Contains(CorrectionMistakeModifiedEvents.FixMistake, events);
        }

        [Fact]
        public void RevertingAnOccurrenceOfAFixedRowBringsTheRowBackWithItsMark()
        {
            Document document = new Document("revert.docx", "按装了，又按装了");
            WordCorrectionMistake first = Mistake(document, 0);
            WordCorrectionMistake second = Mistake(document, 5);
            WordCorrectionMistake row = Row(first, second);
            row.FixMistakes();

            // Fixing an occurrence that is already fixed puts its original word back. That makes
            // the whole row incorrect again, while the second occurrence keeps its replacement.
            first.FixMistakes();
            // Marking the row underlines only the occurrence that is not fixed, so `IsShow` is
            // true for the row and the first occurrence but false for the fixed second one.
            row.DispatchMarkMistake(MistakeCategoryTypes.All, new[] { "101" }, false, AddinHost.Word);

            Assert.Equal("按装了，又安装了\r", document.Content.Text);
            Assert.True(row.IsShow && first.IsShow && !second.IsShow);
            Assert.False(row.IsCorrect);
            Assert.Equal(WdUnderline.wdUnderlineWavy, ((Range)first.GetFirstRange()).Font.Underline);
            Assert.Equal(WdUnderline.wdUnderlineNone, ((Range)second.GetFirstRange()).Font.Underline);
        }

        [Fact]
        public void InRangeFindsTheOccurrenceUnderThePosition()
        {
            Document document = new Document("range.docx", "按装了，又按装了");
            WordCorrectionMistake first = Mistake(document, 0);
            WordCorrectionMistake second = Mistake(document, 5);
            WordCorrectionMistake row = Row(first, second);

            // Position 6 falls inside the second occurrence (5 to 7), so it is returned and
            // becomes the selected index. Position 3 is the comma, outside both occurrences, so
            // nothing is returned.
            Assert.Same(second, row.InRange(6, 6));
            Assert.Equal(1, row.SelectIndex);
            Assert.Null(row.InRange(3, 3));
            // A plain mistake with no merged occurrences still answers for its own span.
            Assert.Same(first, first.InRange(0, 2));
        }

        [Fact]
        public void TypeTreeGivesTheAbilitiesOfItsSelectedLeaves()
        {
            CorrectionTypeModel tree = (CorrectionTypeModel)App.CorrectionType.Clone();
            // Clearing the cloned tree lets the test build a known three-leaf group without
            // changing `App.CorrectionType` itself.
            tree.ClearThis();
            CorrectionTypeModel group = new CorrectionTypeModel { SelfId = 1000, ParentId = 0 };
            group.Add(new CorrectionTypeModel { SelfId = 101, ParentId = 1000, Ability = 101 });
            group.Add(new CorrectionTypeModel { SelfId = 102, ParentId = 1000, Ability = 102, Selected = false });
            // Leaf 501 carries `Extend` "1". The `GetAbilities` call with false leaves it out,
            // while the call without that argument includes it.
            group.Add(new CorrectionTypeModel { SelfId = 501, ParentId = 1000, Ability = 501, Extend = "1" });
            tree.Add(group);
            List<string> types = new List<string>();
            List<string> request = new List<string>();

            tree.SetTreeSelected();
            tree.GetAbilities(types, false);
            tree.GetAbilities(request);

            // One leaf of the group is unselected and two are selected, so `SetTreeSelected` gives
            // the group the mixed value null.
            Assert.Null(group.Selected);
            Assert.Equal(new[] { "101" }, types);
            Assert.Equal(new[] { "101", "501" }, request);
            Assert.Same(group, tree.FindById(1000));
            // The group has no Ability, so a lookup by ability 1000 finds nothing, while a lookup
            // by id 1000 finds the group.
            Assert.Null(tree.FindByAbility(1000));
        }
    }
}
