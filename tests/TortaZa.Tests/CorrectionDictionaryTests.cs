using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Quadalor_Common.Models.Corrections;
using TortaZa.Model.HostApplications;
using Xunit;

namespace TortaZa.Tests
{
    public class CorrectionDictionaryTests
    {
        /// <summary>
        /// Adds a paragraph as DocumentAssembly does: the article range over the document's
        /// characters, the upload range over the uploaded text, the phonetic range over the
        /// phonetic text.
        /// </summary>
        private static void AddFragment(CorrectionDictionaryAbstract dictionary, string article, List<CorrectionCharacter> characters, string upload, ref int uploadIndex, string phonetic, ref int phoneticIndex)
        {
            int articleStart = characters[0].Position;
            CorrectionFragmentAbstract fragment = App.CorrectionHostFactory.CreateCorrectionFragment();
            CorrectionRangeAbstract articleRange = App.CorrectionHostFactory.CreateCorrectionRange(article, ref articleStart, -1);
            articleRange.Characters = characters;
            CorrectionRangeAbstract uploadRange = App.CorrectionHostFactory.CreateCorrectionRange(upload, ref uploadIndex, uploadIndex + upload.Length);
            CorrectionRangeAbstract phoneticRange = App.CorrectionHostFactory.CreateCorrectionRange(phonetic, ref phoneticIndex, phoneticIndex + phonetic.Length);
            fragment.AddCorrectionRange(articleRange, uploadRange, null, phoneticRange);
            dictionary.Add(fragment);
        }

        private static List<CorrectionCharacter> Characters(int position, string text, string invisible = "")
        {
            return text.Select((c, i) => new CorrectionCharacter(c, !invisible.Contains(c), position + i)).ToList();
        }

        /// <summary>
        /// The document "我们按装\r\u0007丙\u200B按装丁\r": a cell ends the first paragraph, and the
        /// second starts with the cell's \u0007 and holds a zero-width space.
        /// </summary>
        private static CorrectionDictionaryAbstract TwoParagraphs(string firstPhonetic = "我们按装\n")
        {
            CorrectionDictionaryAbstract dictionary = App.CorrectionHostFactory.CreateCorrectionDictionary();
            int upload = 0, phonetic = 0;
            AddFragment(dictionary, "我们按装\r", Characters(0, "我们按装\r"), "我们按装\n", ref upload, firstPhonetic, ref phonetic);
            AddFragment(dictionary, "丙\u200B按装丁\r", Characters(5, "\u0007丙\u200B按装丁", "\u0007\u200B"), "丙按装丁\n", ref upload, "丙按装丁\n", ref phonetic);
            return dictionary;
        }

        [Fact]
        public void RelocateMapsUploadPositionsPastCellMarksAndInvisibleCharacters()
        {
            CorrectionDictionaryAbstract dictionary = TwoParagraphs();
            CorrectionMistake first = new CorrectionMistake { PositionStart = 2, PositionEnd = 4 };
            CorrectionMistake second = new CorrectionMistake { PositionStart = 1, PositionEnd = 3 };

            dictionary.Relocate(first, 0, false, "Upload");
            dictionary.Relocate(second, 5, false, "Upload");

            Assert.Equal(new[] { 2, 4 }, new[] { first.PositionStart, first.PositionEnd });
            Assert.Equal(new[] { 8, 10 }, new[] { second.PositionStart, second.PositionEnd });
            Assert.Equal("我们按装\n丙按装丁\n", dictionary.Text);
        }

        [Fact]
        public void RelocateSkipsTheMarksOfEmptyParagraphsMergedBeforeAParagraph()
        {
            // "今天按装了。\r\r\r大家再接再励。\r": the second range starts at an empty paragraph's
            // "\r" and lists every character as visible.
            CorrectionDictionaryAbstract dictionary = App.CorrectionHostFactory.CreateCorrectionDictionary();
            int upload = 0, phonetic = 0;
            AddFragment(dictionary, "今天按装了。\r", Characters(0, "今天按装了。\r"), "今天按装了。\n", ref upload, "今天按装了。\n", ref phonetic);
            AddFragment(dictionary, "\r\r大家再接再励。\r", Characters(7, "\r\r大家再接再励。\r"), "大家再接再励。\n", ref upload, "大家再接再励。\n", ref phonetic);
            CorrectionMistake mistake = new CorrectionMistake { PositionStart = 9, PositionEnd = 13 };

            dictionary.Relocate(mistake, 0, false, "Upload");

            Assert.Equal(new[] { 11, 15 }, new[] { mistake.PositionStart, mistake.PositionEnd });
        }

        [Fact]
        public void RelocateFollowsThePhoneticTrackWhereItIsLongerThanTheUpload()
        {
            CorrectionDictionaryAbstract dictionary = TwoParagraphs("我们(wǒ men)按装\n");
            CorrectionMistake mistake = new CorrectionMistake { PositionStart = 14, PositionEnd = 16 };

            dictionary.Relocate(mistake, 0, true, "Phonetic");

            Assert.Equal(new[] { 8, 10 }, new[] { mistake.PositionStart, mistake.PositionEnd });
        }

        [Fact]
        public void RelocateMakesAnUnmappablePositionNegative()
        {
            CorrectionDictionaryAbstract dictionary = TwoParagraphs();
            CorrectionMistake mistake = new CorrectionMistake { PositionStart = 3, PositionEnd = 5 };

            dictionary.Relocate(mistake, 10);

            Assert.True(mistake.PositionStart < 0 && mistake.PositionEnd < 0);
        }

        [Fact]
        public void GetTextsSectionsCutsAtFragmentsWithinTenThousandCharacters()
        {
            CorrectionDictionaryAbstract dictionary = App.CorrectionHostFactory.CreateCorrectionDictionary();
            int upload = 0, phonetic = 0, position = 0;
            foreach (int length in new[] { 6000, 5000, 3000 })
            {
                string text = new string('字', length - 1);
                AddFragment(dictionary, text + "\r", Characters(position, text + "\r"), text + "\n", ref upload, text + "\n", ref phonetic);
                position += length;
            }

            List<string> sections = dictionary.GetTextsSections(0, position, position);

            Assert.Equal(new[] { 6000, 8000 }, sections.Select(x => x.Length));
        }

        [Fact]
        public void LocateMistakesPlacesMovedMistakesAndDropsThoseThatCannotBePlaced()
        {
            Document document = new Document("locate.docx", "前言\r我们按装了软件\r这一段落里面没有那个词语了\r");
            DocumentAssembly assembly = new DocumentAssembly(document, 0);
            List<CorrectionMistake> mistakes = new List<CorrectionMistake>
            {
                new WordCorrectionMistake { PositionStart = 5, PositionEnd = 7, WordHtml = "按装" },
                new WordCorrectionMistake { PositionStart = 3, PositionEnd = 5, WordHtml = "按装" },
                new WordCorrectionMistake { PositionStart = -1, PositionEnd = 1, WordHtml = "前" },
                // Neither at its place nor within ten characters of it: it gets no range.
                new WordCorrectionMistake { PositionStart = 22, PositionEnd = 24, WordHtml = "按装" }
            };

            assembly.LocateMistakes(ref mistakes);

            Assert.Equal(3, mistakes.Count);
            Assert.All(mistakes.Take(2), m => Assert.Equal(new[] { 5, 7 }, new[] { ((Range)m.GetFirstRange()).Start, ((Range)m.GetFirstRange()).End }));
            Assert.Null(mistakes[2].GetFirstRange());
        }

        [Fact]
        public void ReLocateMistakeFindsTheContextOrGivesUp()
        {
            Document document = new Document("relocate.docx", "前言\r我们按装了软件\r");
            DocumentAssembly assembly = new DocumentAssembly(document, 0);
            CorrectionMistake moved = new CorrectionMistake { PositionStart = 0, PositionEnd = 2, WordHtml = "按装", Context = "我们按装了软件" };
            CorrectionMistake gone = new CorrectionMistake { PositionStart = 0, PositionEnd = 2, WordHtml = "按装", Context = "他们按装了系统" };

            Range range = (Range)assembly.ReLocateMistake(moved).GetFirstRange();

            Assert.Equal("按装", range.Text);
            Assert.Null(assembly.ReLocateMistake(gone));
        }
    }
}
