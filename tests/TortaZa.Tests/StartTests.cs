/*
 * Starts the add-in against a Word application and checks how the active document assembly and its
 * task pane follow window activation and closing. It also checks the settings and mistake-type
 * trees loaded at startup. The first test calls `OnStartup` before adding documents and
 * `OnShutdown` at the end. Between those calls, `Globals.ThisAddIn` resolves the active assembly
 * from whichever document window is active.
 */
using System.Linq;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Quadalor_Common.Definitions;
using TortaZa.Model.HostApplications;
using Xunit;

namespace TortaZa.Tests
{
    /// <summary>
    /// The tests in this collection share `Globals.ThisAddIn` and the `App` settings, so xUnit runs
    /// them one at a time.
    /// </summary>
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
            // The most recently added document is active, so this is the second document's
            // assembly.
            DocumentAssembly secondAssembly = Globals.ThisAddIn.GetActiveDocumentAssembly();
            Document activeAfterOpen = secondAssembly.CurrentDocument;
            // The second document's pane is shown; it hides while the first is active and comes
            // back with the second.
            secondAssembly.TaskPanel = new CustomTaskPane();
            secondAssembly.TaskPanelVisibility = true;

            word.Activate(first);
            Document activeAfterActivate = Globals.ThisAddIn.GetActiveDocumentAssembly().CurrentDocument;
            bool paneWhileInactive = secondAssembly.TaskPanel.Visible;
            first.Close();
            // Closing the active first document makes the second one active again, and its pane
            // becomes visible once more.
            Document activeAfterClose = Globals.ThisAddIn.GetActiveDocumentAssembly().CurrentDocument;
            addIn.OnShutdown();

            Assert.Same(second, activeAfterOpen);
            Assert.Same(first, activeAfterActivate);
            Assert.Same(second, activeAfterClose);
            Assert.False(paneWhileInactive);
            Assert.True(secondAssembly.TaskPanel.Visible);
            // The ribbon button's label changes to the close-pane text while the active document's
            // pane is visible.
            Assert.Equal("关闭校对面板", Globals.Ribbons.Quadalor_Menu.Buttons.Single(x => x.Name == "btnShowProof").Label);
        }

        [Fact]
        public void SettingsAndTypeTreesLoadFromTheShippedFiles()
        {
            Assert.Equal(UpgradeBranches.通用, App.Setting.Systemd.Publishment.UpdateBranch.GetValues<UpgradeBranches>());
            Assert.StartsWith("http://127.0.0.1:", App.Setting.Systemd.ServiceAddress.Values);
            Assert.Contains(App.SelectedMistakeTypes.SelectMany(x => x.list), x => x.ability_ids.Contains(101));
            // The title-article ability is shipped unselected in the type tree, while ability 101
            // appears among the selected mistake types.
            Assert.False(App.CorrectionType.FindById((int)MistakeTypeAbilities.标题文章处理).Selected);
        }
    }
}
