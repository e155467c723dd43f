using System.Linq;
using Microsoft.Office.Interop.Word;
using Quadalor_Common.Definitions;
using Xunit;

namespace TortaZa.Tests
{
    [Collection("Add-in")]
    public class StartTests
    {
        [Fact]
        public void ActiveDocumentFollowsWindowActivation()
        {
            Application word = new Application();
            ThisAddIn addIn = new ThisAddIn(word);
            addIn.OnStartup();
            Document first = word.Documents.Add("first.docx", "一");
            Document second = word.Documents.Add("second.docx", "二");
            Document activeAfterOpen = Globals.ThisAddIn.GetActiveDocumentAssembly().CurrentDocument;

            word.Activate(first);
            Document activeAfterActivate = Globals.ThisAddIn.GetActiveDocumentAssembly().CurrentDocument;
            first.Close();
            Document activeAfterClose = Globals.ThisAddIn.GetActiveDocumentAssembly().CurrentDocument;
            addIn.OnShutdown();

            Assert.Same(second, activeAfterOpen);
            Assert.Same(first, activeAfterActivate);
            Assert.Same(second, activeAfterClose);
        }

        [Fact]
        public void SettingsAndTypeTreesLoadFromTheShippedFiles()
        {
            Assert.Equal(UpgradeBranches.通用, App.Setting.Systemd.Publishment.UpdateBranch.GetValues<UpgradeBranches>());
            Assert.StartsWith("http://127.0.0.1:", App.Setting.Systemd.ServiceAddress.Values);
            Assert.Contains(App.SelectedMistakeTypes.SelectMany(x => x.list), x => x.ability_ids.Contains(101));
            Assert.False(App.CorrectionType.FindById((int)MistakeTypeAbilities.标题文章处理).Selected);
        }
    }
}
