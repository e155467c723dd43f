/*
 * Builds the add-in's ribbon tab and runs what each of its buttons starts. The constructor creates
 * each button through AddButton and wires it to its click handler. Most handlers open a page in a
 * new modal MainWindowV00 through ShowPage. The check and polish buttons go through ShowInProof,
 * which first shows the active document's task pane and opens nothing when no document is active.
 * The two export buttons ask for a save path first and open nothing when it is cancelled. On Load,
 * the string dictionary is merged into the WPF application's resources, creating that application
 * if Word has none.
 */
using System;
using System.Windows;
using Microsoft.Office.Tools.Ribbon;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.Model.HostApplications;
using TortaZa.ViewModels.Presentations.Page.Export;
using TortaZa.Views.Presentations.Page.Account;
using TortaZa.Views.Presentations.Page.Correct;
using TortaZa.Views.Presentations.Page.Customize;
using TortaZa.Views.Presentations.Page.Export;
using TortaZa.Views.Presentations.Page.History;
using TortaZa.Views.Presentations.Page.Offlines;
using TortaZa.Views.Presentations.Page.Polish;
using TortaZa.Views.Presentations.Page.Sys;

namespace TortaZa
{
    /// <summary>
    /// The add-in's ribbon tab: the proof pane and the screens whose flows start here.
    /// </summary>
    public class Quadalor_Menu : RibbonBase
    {
        /// <summary>
        /// Kept in a field so SetShowProofButtonLebel can change its label later; the other buttons
        /// are not kept.
        /// </summary>
        private readonly RibbonButton btnShowProof;

        public Quadalor_Menu()
        {
            Load += Quadalor_Menu_Load;
            // The first label is the same caption that SetShowProofButtonLebel(false) sets, so the
            // button starts by offering to open the pane.
            btnShowProof = AddButton("btnShowProof", "打开校对面板", BtnShowProof_Click);
            AddButton("btnCorrect", "开始校对", BtnCorrect_Click);
            AddButton("btnPolish", "AI润色", BtnPolish_Click);
            AddButton("btnExportMistake", "导出勘误表", BtnExportMistake_Click);
            AddButton("btnExportReport", "导出报告", BtnExportReport_Click);
            AddButton("btnLogin", "登录", BtnLogin_Click);
            AddButton("btnThesaurus", "自定义词库", BtnThesaurus_Click);
            AddButton("btnTheme", "标记颜色", BtnTheme_Click);
            AddButton("btnHistory", "历史记录", BtnHistory_Click);
            AddButton("btnIndustry", "切换行业", BtnIndustry_Click);
            AddButton("btnUpdate", "检查更新", BtnUpdate_Click);
            AddButton("btnActivation", "离线激活", BtnActivation_Click);
            AddButton("btnAbout", "关于", BtnAbout_Click);
        }

        /// <summary>
        /// Creates the button, subscribes the handler, adds it to Buttons and returns it, so a
        /// caller can keep it when it needs the button again.
        /// </summary>
        private RibbonButton AddButton(string name, string label, RibbonControlEventHandler click)
        {
            RibbonButton button = new RibbonButton { Name = name, Label = label };
            button.Click += click;
            Buttons.Add(button);
            return button;
        }

        /// <summary>
        /// Loads the strings that the pane's pages look up.
        /// </summary>
        private void Quadalor_Menu_Load(object sender, RibbonUIEventArgs e)
        {
            // Inside Word there may be no WPF Application, and Application.Current.Resources needs
            // one. Constructing it sets Application.Current. OnExplicitShutdown keeps it alive
            // after a dialog closes, so the next dialog can still use its resources.
            if (System.Windows.Application.Current == null)
            {
                new System.Windows.Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            }
            // The pack URI names Strings.xaml compiled into the TortaZa assembly; LoadComponent
            // throws if that resource is not there.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add((ResourceDictionary)System.Windows.Application.LoadComponent(new Uri("/TortaZa;component/Resources/Strings.xaml", UriKind.Relative)));
        }

        public void SetShowProofButtonLebel(bool visible)
        {
            // True means the pane is now visible, so the button offers to close it; false offers
            // to open it.
            btnShowProof.Label = visible ? "关闭校对面板" : "打开校对面板";
        }

        private void BtnShowProof_Click(object sender, RibbonControlEventArgs e)
        {
            DocumentAssembly document = Globals.ThisAddIn.GetActiveDocumentAssembly();
            // With no active document the click does nothing. A pane not created yet (TaskPanel
            // null) counts as hidden, so the first click shows it, and each later click flips its
            // visibility.
            document?.ShowTaskPanel(!(document.TaskPanel?.Visible ?? false));
        }

        private void BtnCorrect_Click(object sender, RibbonControlEventArgs e) => ShowInProof(window => new StartCorrectView(window));

        private void BtnPolish_Click(object sender, RibbonControlEventArgs e) => ShowInProof(window => new StartPolishView(window));

        private void BtnLogin_Click(object sender, RibbonControlEventArgs e) => ShowPage(window => new UserLoginView(window));

        private void BtnThesaurus_Click(object sender, RibbonControlEventArgs e) => ShowPage(window => new CustomThesaurusView(window));

        private void BtnHistory_Click(object sender, RibbonControlEventArgs e) => ShowPage(window => new SaveHistoryView(window));

        private void BtnIndustry_Click(object sender, RibbonControlEventArgs e) => ShowPage(window => new SwitchIndustriesView(window));

        private void BtnUpdate_Click(object sender, RibbonControlEventArgs e) => ShowPage(window => new UpdateAssemblyView(window));

        private void BtnActivation_Click(object sender, RibbonControlEventArgs e) => ShowPage(window => new DvdActivationView(window));

        private void BtnAbout_Click(object sender, RibbonControlEventArgs e) => ShowPage(window => new AboutSystemView());

        private void BtnTheme_Click(object sender, RibbonControlEventArgs e) => ShowPage(window => new ColorSelectorView(window));

        private void BtnExportMistake_Click(object sender, RibbonControlEventArgs e)
        {
            // ChooseSaveFile answers null when the user cancels, and then no window opens; the
            // chosen path is captured by the lambda for the export page.
            string path = ExportMistakeExcelViewModel.ChooseSaveFile("Excel 文件|*.xlsx", "勘误表.xlsx", "导出勘误表");
            if (path != null)
            {
                ShowPage(window => new ExportMistakeExcelView(window, path));
            }
        }

        private void BtnExportReport_Click(object sender, RibbonControlEventArgs e)
        {
            string path = ExportMistakeExcelViewModel.ChooseSaveFile("Word 文件|*.docx", "校对报告.docx", "导出报告");
            if (path != null)
            {
                ShowPage(window => new ExportReportView(window, path));
            }
        }

        /// <summary>
        /// Results go to the proof pane, so the pane is shown before the flow starts.
        /// </summary>
        private static void ShowInProof(Func<MainWindowV00, UIElement> createPage)
        {
            // With no active document, neither the pane nor the page is opened.
            DocumentAssembly document = Globals.ThisAddIn.GetActiveDocumentAssembly();
            if (document != null)
            {
                document.ShowTaskPanel(true);
                ShowPage(createPage);
            }
        }

        private static void ShowPage(Func<MainWindowV00, UIElement> createPage)
        {
            // Each call makes a fresh window and gives it to createPage, so the page can use it as
            // its host and replace itself later through Host.ViewModel.AddContent. The page is
            // added and the view model initialized before the window is shown.
            MainWindowV00 window = new MainWindowV00();
            window.ViewModel.AddContent(createPage(window));
            window.ViewModel.Initialize();
            // ShowDialog is modal, so the click handler stays here until the user closes the
            // window.
            window.ShowDialog();
        }
    }
}
