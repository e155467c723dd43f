/*
 * Checks that saving with no recorded mistakes leaves no temporary correction entry for the
 * document, and that clearing then removes every mistake underline from its text.
 */
using Microsoft.Office.Interop.Word;
using Quadalor_Common.Definitions;
using TortaZa.Model.HostApplications;
using Xunit;

namespace TortaZa.Tests
{
    public class FlowTests
    {
        [Fact]
        public void SavingNoResultsDropsTheKeptEntryAndClearingRemovesTheMarks()
        {
            Document document = new Document("keep.docx", "我们按装了软件");
            DocumentAssembly assembly = new DocumentAssembly(document, 0);
            App.GetCorrectionInformation(document.FullName);
            // In "我们按装了软件", the range from 2 to 4 covers "按装", so one wavy mark sits in the text
            // before the clear.
            document.Range(2, 4).Font.Underline = WdUnderline.wdUnderlineWavy;

            assembly.SaveCorrectionMistake();
            assembly.ClearMistakes();

            Assert.Null(App.CorrectionMistakeTemporary.FindName(document.FullName, HostProducts.Word));
            Assert.Equal(WdUnderline.wdUnderlineNone, document.Content.Font.Underline);
        }
    }
}
