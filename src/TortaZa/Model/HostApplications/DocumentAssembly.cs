/*
 * Connects one open Word document to proofreading and AI polishing. It shows or hides the
 * document's task pane as the document is activated, builds a dictionary that maps the text sent
 * to the services back to Word positions, and turns returned positions into Word ranges listed as
 * mistakes in the pane. CorrectNew runs two tasks that share state:
 * GenerateCorrectionDictionaryNew queues text segments of about 10000 characters and sets
 * dictionaryDone, while TextCorrectAsync polls the queues every 500 ms and sends each segment.
 * Polish builds its dictionary first and then sends one request. Closing the host window cancels a
 * run through a CancellationTokenSource that its loops check.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Newtonsoft.Json.Linq;
using Serilog;
using Quadalor_Common.Core;
using Quadalor_Common.Definitions;
using Quadalor_Common.Interfaces.Base;
using Quadalor_Common.Interfaces.Corrections;
using Quadalor_Common.Interfaces.Visualizations;
using Quadalor_Common.Models;
using Quadalor_Common.Models.Corrections;
using Quadalor_Common.Models.Corrections.CorrectionMistakes;
using Quadalor_Common.Models.Services.Entities.Correction;
using Quadalor_Common.Util;
using Quadalor_Styles.Models;
using TortaZa.Model.Corrections;
using TortaZa.ViewModels.Presentations.Page.Correct;
using TortaZa.ViewModels.Presentations.Page.Polish;
using TortaZa.Views.Forms.TaskPanels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Task = System.Threading.Tasks.Task;

namespace TortaZa.Model.HostApplications
{
    /// <summary>
    /// Holds per-document state that lasts beyond a single run: the task pane and its visibility
    /// rules, the categories list, and the producer/consumer queues that each CorrectNew call
    /// recreates. Most positions handled here are Word character offsets into CurrentDocument.
    /// </summary>
    public class DocumentAssembly : HostAssemblyBase
    {
        /// <summary>
        /// The Word document that every Range(start, end) in this class is cut from. It is set by
        /// the two-argument constructor or through CurrentDocument.
        /// </summary>
        private Document currentDocument;

        /// <summary>
        /// Whether this document is the active one. Together with taskPanelVisibility it decides
        /// whether the pane is shown.
        /// </summary>
        private bool isActive = false;

        /// <summary>
        /// Set from the document's FullName. CreatedAt treats it as a file path.
        /// </summary>
        private string uniqueId;

        /// <summary>
        /// Creation time passed to the constructor. CreatedAt returns it when UniqueId names no
        /// existing file. It stays 0 for the parameterless constructor.
        /// </summary>
        private long createTimestamp;

        /// <summary>
        /// The visibility the pane should have while the document is active. The pane itself is
        /// shown only when this flag and IsActive are both true.
        /// </summary>
        private bool taskPanelVisibility = false;

        /// <summary>
        /// Comma-separated ability ids built by GetAbility. Later steps test for a type by
        /// splitting on ',' and looking for that type's id as a string. The same string is sent
        /// with every correction and format request.
        /// </summary>
        private string ability;

        /// <summary>
        /// Text segments produced by AddEnqueue on the dictionary task and consumed by
        /// TextCorrectAsync. A new queue replaces it at the start of each CorrectNew call.
        /// </summary>
        private ConcurrentQueue<SegmentQueue> wordsSegments { get; set; }

        /// <summary>
        /// Phonetic track of the same segments. AddEnqueue enqueues one entry here right after each
        /// text segment, so the two queues are filled in the same order.
        /// </summary>
        private ConcurrentQueue<string> phoneticSegments { get; set; }

        /// <summary>
        /// Cleared when a dictionary build starts and set once all segments have been queued.
        /// TextCorrectAsync ends its polling loop when this is true and wordsSegments is empty.
        /// </summary>
        private bool dictionaryDone { get; set; }

        /// <summary>
        /// The running dictionary build. TextCorrectAsync checks IsFaulted on each poll, so a
        /// failed build ends the correction run with the build's own exception.
        /// </summary>
        private Task dictionaryTask { get; set; }

        /// <summary>
        /// Scratch range reused by BinaryTreeSplitPage for the first character of the range under
        /// test. GenerateCorrectionDictionaryNew creates it before its main loop, where the split
        /// is called.
        /// </summary>
        private Range binaryStartRange { get; set; }

        /// <summary>
        /// Scratch range reused by BinaryTreeSplitPage for the second half of the range under test.
        /// It is set up together with binaryStartRange.
        /// </summary>
        private Range binaryEndRange { get; set; }

        /// <summary>
        /// Word's cell-end mark, paragraph mark, manual line break and page break as they appear in
        /// Range.Text. These are trimmed off placeholder text so that only visible content is
        /// embedded.
        /// </summary>
        private static char[] articleSpecialChars = { '\u0007', '\r', '\u000B', '\u000C' };

        #region Common Properties

        /// <summary>
        /// Exposes the same document as the currentDocument field. Setting it does not update
        /// UniqueId.
        /// </summary>
        public Document CurrentDocument
        {
            get { return currentDocument; }
            set { currentDocument = value; }
        }

        /// <summary>
        /// 最近一次校对时间.
        /// </summary>
        public DateTime LatestCorrectTime { get; set; }

        /// <summary>
        /// 上次校对时的校对总字数.
        /// </summary>
        public int LatestCorrectCharNum { get; set; }

        #region TaskPanel Properties
        /// <summary>
        /// Gets or sets a value indicating whether the document is active.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                // The stored flag is synced with the pane's real state before visibility is
                // applied again, but only while the document was active: a pane hidden on
                // deactivation keeps its flag and comes back on activation.
                if (TaskPanel != null && isActive && TaskPanelVisibility != TaskPanel.Visible)
                {
                    TaskPanelVisibility = TaskPanel.Visible;
                }
                isActive = value;
                // Reapplies IsActive && taskPanelVisibility to the pane. Deactivation therefore
                // hides the pane while the stored wish survives for the next activation.
                SetTaskPanelVisibility();
            }
        }

        /// <summary>
        /// Set while a FakeProgressAsync animation loop is running. A later call seeing it set only
        /// moves ProgressMax and returns instead of starting its own loop.
        /// </summary>
        public bool ProgressAdding { get; set; }

        /// <summary>
        /// Target value of the running progress animation. FakeProgressAsync reads it on every
        /// step, so a later call that raises or lowers it changes where the running loop stops.
        /// </summary>
        public double ProgressMax { get; set; }

        public bool TaskPanelVisibility
        {
            get => taskPanelVisibility;
            set
            {
                taskPanelVisibility = value;
                // Setting the property applies it at once through SetTaskPanelVisibility, still
                // gated by IsActive.
                SetTaskPanelVisibility();
            }
        }

        /// <summary>
        /// 校对错误面板
        /// </summary>
        public CustomTaskPane TaskPanel { get; set; }

        /// <summary>
        /// The document's task pane.
        /// </summary>
        public ProofTaskPanelView Proof { get; set; }

        public string UniqueId
        {
            get => uniqueId;
            set => uniqueId = value;
        }

        /// <summary>
        /// Cached by CreatedAt each time it finds the file on disk.
        /// </summary>
        private FileInfo fileInfo { get; set; }

        #endregion
        #endregion

        /// <summary>
        /// The my DocumentAssembly constructor.
        /// </summary>
        public DocumentAssembly()
        {
            // Marks the instance active. No pane exists yet, so this has no visible effect.
            Initilize();
        }

        public DocumentAssembly(Document doc, long timestamp)
        {
            currentDocument = doc;
            // FullName serves as the document's identity. Stored mistakes, CreatedAt and, through
            // a hash of it, the temporary files and formula images are all keyed on it.
            UniqueId = doc.FullName;
            createTimestamp = timestamp;
            Initilize();
        }

        #region Common Methods

        /// <summary>
        /// Sets IsActive to true through its setter, which also reapplies the pane visibility when
        /// a pane exists. Both constructors call it.
        /// </summary>
        public void Initilize()
        {
            IsActive = true;
        }

        protected string GetRangeText(Range range)
        {
            // A null Range.Text comes back as an empty string, so callers can use string members
            // on the result without checks.
            return string.IsNullOrEmpty(range.Text) ? "" : range.Text;
        }

        #endregion

        #region TaskPanel Methods

        public AddinHost Host { get; set; }

        public ObservableCollection<CorrectionCategoryModel> Categories { get; set; } = new ObservableCollection<CorrectionCategoryModel>();

        public long CreatedAt
        {
            get
            {
                // UniqueId is tested as a path. When it is the path of an existing file, that
                // file's creation time is returned as Unix time through Datetime.DateTime2Unix.
                // Otherwise the constructor's timestamp is returned.
                if (File.Exists(UniqueId))
                {
                    fileInfo = new FileInfo(UniqueId);
                    return Datetime.DateTime2Unix(fileInfo.CreationTime);
                }
                return createTimestamp;
            }
        }

        public string Ability { get => ability; set => ability = value; }

        private void SetTaskPanelVisibility()
        {
            // Nothing happens before ShowTaskPanel has created the pane.
            if (TaskPanel != null)
            {
                // The pane is shown only when the document is active and the pane is wanted. The
                // ribbon button label follows the resulting state.
                TaskPanel.Visible = IsActive && taskPanelVisibility;
                Globals.Ribbons.Quadalor_Menu.SetShowProofButtonLebel(TaskPanel.Visible);
            }
        }

        public void ShowTaskPanel(bool showPanel)
        {
            Log.Information(showPanel ? "Show task panel." : "Close task panel.");
            // Pane width is 490 at 96 dpi, scaled by the primary screen's horizontal dpi. At 144
            // dpi the factor is 1.5 and the width is 735.
            var dpiX = PrimaryScreen.DpiX;
            var dpiScale = dpiX / 96.000;
            var targetWidth = (int)(490 * dpiScale);
            // The pane and its ProofTaskPanelView are created once per document, on the first
            // call. They are bound to the document's active window at that moment.
            if (TaskPanel == null)
            {
                Proof = new ProofTaskPanelView();
                var w = CurrentDocument.ActiveWindow;
                TaskPanel = Globals.ThisAddIn.CustomTaskPanes.Add(Proof, " ", w);
                TaskPanel.Width = targetWidth;
                TaskPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                // Docked on the right, with docking locked so it cannot be moved.
                TaskPanel.DockPositionRestrict = MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
                // Keeps the ribbon label correct when the pane is closed from its own title bar
                // rather than through this class.
                TaskPanel.VisibleChanged += new EventHandler(TaskPanel_VisibleChanged);
            }
            TaskPanel.Visible = showPanel;
            // Storing the wish after setting Visible lets SetTaskPanelVisibility override it. On
            // an inactive document the pane is hidden again while the wish is kept.
            this.TaskPanelVisibility = showPanel;
            // Width is reapplied on every call, not only at creation.
            TaskPanel.Width = targetWidth;
        }

        private void TaskPanel_VisibleChanged(object sender, EventArgs e)
        {
            Globals.Ribbons.Quadalor_Menu.SetShowProofButtonLebel(TaskPanel.Visible);
        }

        #endregion

        #region Correct Methods

        public void ClearMistakes()
        {
            // Pane state and the stored entry are cleared only when the pane's view model exists.
            // The text marks below are cleared in any case.
            if (Proof?.ViewModel != null)
            {
                Proof.ViewModel.ClearMistakes();
                // The stored entry for this document is found by FullName for the Word product and
                // removed by its index. This drops the saved mistakes and the correction
                // dictionary held with them, so a Polish or CorrectNew run, which calls this
                // first, starts without them.
                var curr = App.CorrectionMistakeTemporary.FindName(currentDocument.FullName, HostProducts.Word);
                if (curr != null)
                {
                    var index = App.CorrectionMistakeTemporary.IndexOf(curr, HostProducts.Word);
                    App.CorrectionMistakeTemporary.RemoveAt(index, HostProducts.Word);
                }
            }
            ClearAllTextMarks();
        }

        public void ClearAllTextMarks()
        {
            // Resets shading, underline colour and underline style on the whole document content,
            // not only on marked mistakes. Any such formatting in the text is reset as well.
            CurrentDocument.Content.Font.Shading.BackgroundPatternColor = WdColor.wdColorAutomatic;
            CurrentDocument.Content.Font.UnderlineColor = WdColor.wdColorAutomatic;
            CurrentDocument.Content.Font.Underline = WdUnderline.wdUnderlineNone;
        }

        public void SeletionChanged(Selection selection)
        {
            // The handler acts only when the outermost frame of the current call stack belongs to
            // a method named Invoke and a pane exists. Other selection changes are ignored.
            StackTrace st = new StackTrace();
            StackFrame[] sfs = st.GetFrames();
            StackFrame sf = sfs.Last();
            System.Reflection.MethodBase mb = sf.GetMethod();
            string methodName = mb.Name;
            if (methodName == "Invoke" && Proof != null)
            {
                // The pane is told which mistake, if any, lies under the new selection, with the
                // document named as the source.
                Proof.ViewModel.SelectMistake(selection.Range, SelectMistakeSource.Document);
            }
        }

        /// <summary>
        /// Attaches a Word range to each mistake in place. A mistake with a negative start, or
        /// whose location throws, is logged and removed from the caller's list. A mistake whose
        /// text is simply not found gets no range but stays in the list. Removal does not advance
        /// i, so the next item slides into the same index. With [a, b, c] and b failing, the list
        /// becomes [a, c] and c is checked at index 1.
        /// </summary>
        public void LocateMistakes(ref List<CorrectionMistake> mistakes)
        {
            Log.Information("LocateMistakes Start.");
            int i = 0;
            while (mistakes.Count > 0 && i < mistakes.Count)
            {
                var m = mistakes[i];
                try
                {
                    if (m.PositionStart >= 0)
                    {
                        // The expected text is WordHtml after ReplaceSpecialChars(true), the same
                        // normalization LocateMistake applies to the document text at the given
                        // positions.
                        Range range = LocateMistake(m.PositionStart, m.PositionEnd, m.WordHtml.ReplaceSpecialChars(true));
                        if (range != null)
                        {
                            m.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
                        }
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException(string.Format("Mistake position < 0"));
                    }
                    i++;
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                    // Removing inside the loop is why the list is passed by ref and why i is not
                    // incremented here.
                    mistakes.Remove(m);
                    continue;
                }
            }
            Log.Information("LocateMistakes End.");
        }

        private Range LocateMistake(int start, int end, string word)
        {
            Range range = null;
            string tempWord = string.Empty;
            // Correction information for this document, which App.IsRangeInTable uses to tell
            // whether the span lies in a table.
            var dict = App.GetCorrectionInformation(CurrentDocument.FullName);
            try
            {
                range = CurrentDocument.Range(start, end);
                tempWord = GetRangeText(range).ReplaceSpecialChars(true);
                if (App.IsRangeInTable(range, dict) && word.Contains("\n"))
                {
                    throw new ArgumentOutOfRangeException("Range", "The range is in the table and spans rows or columns.");
                }
                if (tempWord.Contains("\u0001"))
                {
                    throw new ArgumentOutOfRangeException("Range", "The range contains SOH.");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            if (!string.IsNullOrEmpty(tempWord) && tempWord.Equals(word))
            {
                Log.Debug("Found mistake {2}, between {0} and {1}",
                    start,
                    end,
                    word
                    );
                return range;
            }
            else
            {
                int leftBound = start - 10;
                int rightBound = start + word.Length + 10;
                if (leftBound < 0) leftBound = 0;
                if (rightBound > CurrentDocument.Content.End) rightBound = CurrentDocument.Content.End;
                try
                {
                    range = CurrentDocument.Range(leftBound, rightBound);
                    // The window text is not passed through ReplaceSpecialChars, so the second
                    // search compares raw Word text against the normalized word.
                    tempWord = GetRangeText(range);
                }
                catch (Exception e)
                {
                    throw e;
                }
                if (range != null)
                {
                    // Finding the target range.
                    int wordIndex = GetRangeText(range).Length == 0 ? 0 : GetRangeText(range).IndexOf(word);
                    // The word is not within the window: there is no range for it.
                    if (wordIndex < 0)
                    {
                        return null;
                    }
                    // Start is moved first so that End can be computed from the new Start. A hit
                    // at offset 4 in a window starting at 90 gives a range from 94 to 94 plus the
                    // word length.
                    range.Start += wordIndex;
                    range.End = range.Start + word.Length;
                }
                Log.Debug("Downgranding mistake {2}, between {0} and {1}",
                    range.Start,
                    range.End,
                    word
                    );
                return range;
            }
        }

        /// <summary>
        /// Returns a relocated copy of a stored mistake: a clone made by
        /// Clone&lt;WordCorrectionMistake&gt; holding the range from GetMistakeRange. Returns null
        /// when the text cannot be found.
        /// </summary>
        public CorrectionMistake ReLocateMistake(CorrectionMistake mistake)
        {
            CorrectionMistake result = null;
            Range range = GetMistakeRange(mistake);
            if (range != null)
            {
                result = mistake.Clone<WordCorrectionMistake>();
                result.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
            }
            return result;
        }

        /// <summary>
        /// 获取错误对应的Range
        /// </summary>
        /// <param name="mistake"></param>
        /// <returns></returns>
        private Range GetMistakeRange(CorrectionMistake mistake)
        {
            // Tries the stored positions first, comparing normalized texts. Otherwise it searches
            // the normalized whole-document text for the mistake's Context, and inside Context for
            // the normalized WordHtml. The new range starts at the sum of both offsets and keeps
            // the original length. With Context at 500 and the word at offset 7 of it, a mistake
            // stored as 40 to 43 becomes 507 to 510. A Context that is not found gives null.
            var curDoc = CurrentDocument;
            var pStart = mistake.PositionStart;
            var pend = mistake.PositionEnd;
            var range = curDoc.Range(pStart, pend);
            // 在位置相同时 先直接获取错误段落
            var errorPText = GetRangeText(range).ReplaceSpecialChars(true);
            var wordHtml = mistake.WordHtml.ReplaceSpecialChars(true);
            if (!string.IsNullOrEmpty(errorPText) && errorPText.Equals(wordHtml))
            {
                return range;
            }
            else
            {
                // 获取文档段落内容
                var mistakeParagraphText = GetRangeText(CurrentDocument.Content);
                var documentPargraphContent = mistakeParagraphText.ReplaceSpecialChars(true);
                // 段落中获取文章位置
                var wordHtmlIndex = documentPargraphContent.IndexOf(mistake.Context);
                if (wordHtmlIndex < 0)
                {
                    return null;
                }
                // 错误词面起始位置
                var correctionIndex = mistake.Context.IndexOf(wordHtml);
                range = CurrentDocument.Range(wordHtmlIndex + correctionIndex,
                    wordHtmlIndex + correctionIndex + mistake.PositionEnd - mistake.PositionStart);
                return range;
            }

        }

        /// <summary>
        /// 存储校对结果
        /// </summary>
        public void SaveCorrectionMistake()
        {
            // 定义校对结果存储实例
            CorrectionInformationEntity entity = new CorrectionInformationEntity();
            // Writes the pane's current mistakes for this document into
            // App.CorrectionMistakeTemporary. An existing entry is replaced at its index;
            // otherwise a new one is added. When there is nothing to keep, the existing entry is
            // removed.
            entity.FullPath = currentDocument.FullName;
            // Only items whose runtime type name is exactly WordCorrectionMistake are kept;
            // mistakes of other types in the list have other names and are left out. A missing
            // pane or view model gives null, which is handled like an empty list.
            List<CorrectionMistake> mistakes = Proof?.ViewModel?.MistakeList.ToList().FindAll(x => x.GetType().Name == nameof(WordCorrectionMistake));
            CorrectionInformationEntity info = App.CorrectionMistakeTemporary?.FindName(currentDocument.FullName, HostProducts.Word);

            // 拥有校对错误
            if (mistakes != null && mistakes.Any())
            {
                mistakes.ForEach(x => entity.CorrectionMistakes.Add(x));
                // 存在这一校对文档，则更新
                if (info != null)
                {
                    var m_index = App.CorrectionMistakeTemporary.IndexOf(info, HostProducts.Word);
                    App.CorrectionMistakeTemporary.SetCorrectionInformation(m_index, entity, HostProducts.Word);
                }
                else
                {
                    App.CorrectionMistakeTemporary.Add(entity, HostProducts.Word);
                }
            }
            // 无校对错误
            else
            {
                // 曾经存在过，则移除之
                if (info != null)
                {
                    // With no mistakes left, a previously stored entry is dropped so nothing stale
                    // remains for this document.
                    var m_index = App.CorrectionMistakeTemporary.IndexOf(info, HostProducts.Word);
                    App.CorrectionMistakeTemporary.RemoveAt(m_index, HostProducts.Word);
                }
            }
        }

        #endregion

        #region Polish Methods
        /// <summary>
        /// Starts AI polishing of the selection or the whole document. It clears earlier marks,
        /// empties the pane in polish mode and runs DoPolishAsync on the thread pool. The host
        /// window's closing command is replaced so that closing the window also cancels the run.
        /// The token stops the task only before it starts; after that, the work notices
        /// cancellation through IsTaskCancled.
        /// </summary>
        public void Polish(PolishingViewModel viewModle)
        {
            ClearMistakes();
            Proof.ViewModel.Initialize(null, false, CorrectionTaskPanelSubdivides.AIPolish);
            CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
            Task correctionTask = Task.Run(() =>
            {
                DoPolishAsync(viewModle, cancelTokenSource);
            }, cancelTokenSource.Token);
            viewModle.Host.ViewModel.WindowClosingCommand.CommandAction = () =>
            {
                viewModle.Host.ViewModel.DoWindowClosing();
                cancelTokenSource.Cancel();
            };
        }

        /// <summary>
        /// 润色
        /// </summary>
        private async void DoPolishAsync(PolishingViewModel viewModle, CancellationTokenSource cancellationToken = null)
        {
            // Runs one polish pass. It builds the polish dictionary, sends the first text section
            // to the polish service, and waits on the server's progress when the service answers
            // asynchronously. It then maps the returned positions back to Word ranges for the
            // pane. Results and failures are reported through the view model's status and message.
            // Cancellation ends the run with a log entry only.
            try
            {
                viewModle.ProgressValue = 0;
                viewModle.WordProcessing = true;
                viewModle.BtnVisibility = Visibility.Hidden;
                var fileHash = EncryptUtil.Sha128(CurrentDocument.FullName);
                // In the Development environment the dictionary is built on the current thread;
                // otherwise it runs on another task that is awaited. Either way it is finished
                // before the text is read below.
                if (App.CurrentEnvironment == Environments.Development)
                {
                    GeneratePolishDictinary(viewModle, cancellationToken);
                }
                else
                {
                    await Task.Run(() => GeneratePolishDictinary(viewModle, cancellationToken));
                }
                // With DebugMode on, the chronograph records the end of the dictionary step.
                if (App.Setting.Systemd.DebugMode.GetValue())
                {
                    viewModle.Chronograph.Count();
                }
                viewModle.ProgressValue = 0;
                viewModle.WordProcessing = false;
                List<CorrectionMistake> mistakes = new List<CorrectionMistake>();
                string message = string.Empty;
                // An empty selection, where Start equals End, stands for the whole document.
                // Otherwise positions are relative to the selection start, which becomes the
                // offset added during relocation.
                var selectionIsAll = CurrentDocument.ActiveWindow.Selection.Start == CurrentDocument.ActiveWindow.Selection.End;
                var offset = selectionIsAll ? 0 : CurrentDocument.ActiveWindow.Selection.Start;
                var start = selectionIsAll ? 0 : CurrentDocument.ActiveWindow.Selection.Start;
                var text = HostHelper.ReplaceSpecialChars(selectionIsAll ? CurrentDocument.Content.Text : CurrentDocument.ActiveWindow.Selection.Range.Text, true);
                // GeneratePolishDictinary stored this dictionary with the document's entry. It
                // maps positions in the sent text back to Word positions.
                var dictionary = App.CorrectionMistakeTemporary.FindName(CurrentDocument.FullName, HostProducts.Word)?.CorrectionDictionary;
                // 处理文章段落
                var textSections = dictionary.GetTextsSections(start, text.Length, CurrentDocument.Content.End);
                // Only the first section returned by GetTextsSections is sent in this pass.
                string textSection = textSections[0];
                // Blocks this worker until the service answers. The call is also given the path of
                // this document's correction.json under its hash.
                var result = Service.PolishAsync(textSection, App.GetAppSpecialPath(AppdataResourceTypes.AMS, fileHash, "correction.json")).Result;
                // Any non-OK reply ends the run here, with the service's message shown as an
                // error.
                if (result != null && result.code != HttpStatusCode.OK)
                {
                    viewModle.CorrectMessage = result.GetMessage();
                    viewModle.CorrectStatus = TaskPanelStatusEum.Error;
                    return;
                }
                CorrectBriefResult correctResult = (CorrectBriefResult)result;
                // An asynchronous reply carries only a task id. The stop button is shown, and
                // PolishProgress polls until it yields the final result or null.
                if (correctResult != null && correctResult.async.HasValue && correctResult.async.Value)
                {
                    viewModle.BtnVisibility = Visibility.Visible;
                    viewModle.BtnEnabled = true;
                    var taskId = correctResult.task_id;
                    viewModle.PolishTaskId = taskId;
                    var progressResult = PolishProgress(viewModle, cancellationToken);
                    correctResult = progressResult;
                }
                if (correctResult != null && correctResult.code == HttpStatusCode.OK)
                {
                    // Items are sorted by start before relocation, so the dictionary is walked in
                    // ascending order.
                    correctResult.checklist.Sort((CorrectionMistake x, CorrectionMistake y) => { return x.PositionStart.CompareTo(y.PositionStart); });
                    foreach (var item in correctResult.checklist)
                    {
                        // Relocate turns positions in the sent text into Word positions, adding
                        // offset for a selection. A negative result marks an item that could not
                        // be placed; such items are dropped with a warning.
                        dictionary.Relocate(item, offset);
                        CorrectionMistake mistakeReal = null;
                        if (item.PositionEnd >= 0 && item.PositionStart >= 0)
                        {
                            var range = CurrentDocument.Range(item.PositionStart, item.PositionEnd);
                            mistakeReal = item.Clone<WordAIPolishCorrectionMistake>();
                            mistakeReal.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
                            mistakes.Add(mistakeReal);
                        }
                        else
                        {
                            Log.Warning("CorrectionMistake {0} abandoned, location failed.", item);
                        }
                    }
                    // Progress is raised to 99 unless the user stopped polishing.
                    if (!viewModle.PolishStoped)
                    {
                        viewModle.ProgressValue = 99;
                    }
                }
                else
                {
                    // The message from a failed or missing result decides below whether the run
                    // ends as an error or as no mistakes. A null result uses a fixed fallback
                    // text.
                    message = correctResult?.GetMessage() ?? "润色失败";
                }
                if (App.Setting.Systemd.DebugMode.GetValue())
                {
                    viewModle.Chronograph.Count();
                }
                if (mistakes.Any())
                {
                    // Sorted again by the relocated Word positions before being shown.
                    mistakes.Sort((CorrectionMistake x, CorrectionMistake y) => { return x.PositionStart.CompareTo(y.PositionStart); });
                    Log.Information("润色结果总数：{0}", mistakes.Count);
                    // The pane's view model is updated on the dispatcher of the view model's
                    // control, because this code runs on a worker.
                    viewModle.Control.Dispatcher.Invoke(() =>
                    {
                        Proof.ViewModel.Initialize(mistakes, false, CorrectionTaskPanelSubdivides.AIPolish);
                    });
                    viewModle.Chronograph.Count();
                    viewModle.CorrectStatus = TaskPanelStatusEum.FoundMistakes;
                }
                else
                {
                    viewModle.Chronograph.Count();
                    if (string.IsNullOrEmpty(message))
                    {
                        viewModle.CorrectStatus = TaskPanelStatusEum.NoMistakes;
                    }
                    else
                    {
                        viewModle.CorrectMessage = message;
                        viewModle.CorrectStatus = TaskPanelStatusEum.Error;
                    }
                }
            }
            catch (TaskCanceledException ex)
            {
                // Cancellation raised by IsTaskCancled lands here and leaves the view model as it
                // is.
                Log.Error(ex, "User interrupted correction processions.");
            }
            catch (Exception ex)
            {
                // Other failures are uploaded with the error log. The returned transaction id is
                // shown to the user after the code prefix 003_.
                string uploadTransId = Service.UploadErrLogAsync(ex.Message, ex).Result;
                string message = string.Format("润色异常，错误代码：003_{0}", uploadTransId);
                viewModle.CorrectMessage = message;
                viewModle.CorrectStatus = TaskPanelStatusEum.Error;
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// 状态轮询
        /// </summary>
        /// <param name="PolishTaskId">润色任务ID</param>
        /// <returns></returns>
        public CorrectBriefResult PolishProgress(PolishingViewModel viewModel, CancellationTokenSource cancellationToken = null)
        {
            // Polls the server every 6 seconds for the polish task stored in PolishTaskId,
            // checking for cancellation after each wait. A numeric answer is a progress value, and
            // the bar is animated toward it over roughly 4 seconds. Any other non-null answer is
            // the final result: the bar is animated toward 99 unless polishing was stopped, and
            // the result is returned. A null answer returns null. The loop also ends when
            // ProgressValue reaches 100.
            CorrectBriefResult result = null;
            var preProgress = viewModel.PolishTaskId;
            while (viewModel.ProgressValue != 100)
            {
                Task.Delay(6000).Wait();
                IsTaskCancled(cancellationToken);
                var progressResult = Service.GetPolishProgressAsync(preProgress).Result;
                var oldVal = viewModel.ProgressValue;
                double newVal;
                if (progressResult != null && double.TryParse(progressResult.ToString(), out newVal))
                {
                    if (oldVal != newVal)
                    {
                        ProgressMax = newVal;
                        // The step delay spreads the climb over about 4 seconds. From 20 to 60 it
                        // is 4000 / 40 = 100 ms per one-point step.
                        var delay = 4000 / (int)(ProgressMax - oldVal);
                        // The animation is not awaited, so it runs while the next poll waits.
                        FakeProgressAsync(viewModel, oldVal, 1, delay, newVal);
                    }
                }
                else
                {
                    if (progressResult != null)
                    {
                        if (!viewModel.PolishStoped)
                        {
                            newVal = 99;
                            if (oldVal != newVal)
                            {
                                ProgressMax = newVal;
                                var delay = 6000 / (int)(ProgressMax - oldVal);
                                FakeProgressAsync(viewModel, oldVal, 1, delay, newVal);
                            }
                        }
                        result = (CorrectBriefResult)progressResult;
                        break;
                    }
                    else
                    {
                        result = null;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 生成润色Dictionary
        /// </summary>
        public void GeneratePolishDictinary(PolishingViewModel viewModel, CancellationTokenSource cancellationToken = null)
        {
            // 是否指定了部分文章
            bool selectionIsAll = CurrentDocument.ActiveWindow.Selection.Start == CurrentDocument.ActiveWindow.Selection.End;
            // Builds the correction dictionary used by polishing. The normalized text is split on
            // '\n' into upload parts, and the raw Word text is split on Word's control marks into
            // article parts. The loop walks both lists in step, finds each part's Word span with
            // per-character positions, and pairs it with the sent text as a fragment. Fragments
            // already in the dictionary with the same text are reused, and moved if their position
            // changed. At the end the dictionary is refilled with this pass's fragments, its texts
            // are written to files, and the entry is added to App.CorrectionMistakeTemporary.
            string fullName = CurrentDocument.FullName;
            string fileHash = EncryptUtil.Sha128(fullName);

            string originArticle = selectionIsAll ? GetRangeText(CurrentDocument.Content) : GetRangeText(CurrentDocument.ActiveWindow.Selection.Range);
            // The stored entry is reused when one exists, so its dictionary is available to
            // FindFragmentArticle below. Otherwise a new Word entry is made.
            CorrectionInformationEntity entity = App.CorrectionMistakeTemporary.FindName(CurrentDocument.FullName, HostProducts.Word) ?? new CorrectionInformationEntity() { FullPath = CurrentDocument.FullName, HostProduct = HostProducts.Word };
            string origin = originArticle;
            Log.Information("Removed unuseable section article: {0}", origin);
            string article = HostHelper.ReplaceSpecialChars(originArticle, true);
            Log.Information("Removed unuseable section upload: {0}", article);
            // Upper bound for every position walked below: the document end, or the selection end.
            int endIndex = selectionIsAll ? CurrentDocument.Content.End : CurrentDocument.ActiveWindow.Selection.End;
            // 对于同时含有\r\f\v的因为替换成了\n，所以用此进行分割，保证文章片段和正文片段正确
            string[] splitMarks = new[]
            {
                "\r\u0007",
                "\u0007",
                "\r",
                "\u000B",
                "\u000C"
            };
            string[] articleParts = origin.Split(splitMarks, StringSplitOptions.None);
            string[] txtReplaced = article.Split('\n');
            // An existing dictionary is reused. Otherwise the factory creates one, and it is
            // attached to the entry.
            CorrectionDictionaryAbstract dictionary = entity?.CorrectionDictionary ?? App.CorrectionHostFactory.CreateCorrectionDictionary();
            if (entity.CorrectionDictionary != dictionary)
            {
                entity.CorrectionDictionary = dictionary;
            }

            // Passed by ref to FindFragmentArticle on each lookup, so its value carries over from
            // one part to the next.
            int fragmentIndex = 0;
            int articlePartIndex = 0;
            // Word position where the next article part starts. uploadIndex is the matching
            // position in the sent text.
            int actuallyindex = selectionIsAll ? 0 : CurrentDocument.ActiveWindow.Selection.Start;
            int uploadIndex = actuallyindex;
            string article_part = string.Empty;
            string upload_part = string.Empty;
            List<CorrectionFragmentAbstract> fragments = new List<CorrectionFragmentAbstract>();
            Log.Information("Article split parts. total {0}", articleParts.Length);
            // 前一个段落
            Range lastRange = null;
            // Each handled part adds 100 / parts to the progress; with 4 parts that is 25 each.
            // Empty and skipped parts add nothing, so the bar can end below 100.
            double addToProgress = 100.0 / txtReplaced.Length;
            for (int i = 0; i < txtReplaced.Length; i++)
            {
                IsTaskCancled(cancellationToken);
                List<CorrectionCharacter> characters = new List<CorrectionCharacter>();
                CorrectionFragmentAbstract fragment = null;
                Log.Information("Handling {0} upload part", i + 1);
                upload_part = txtReplaced[i];
                // Empty upload parts come from consecutive marks and make no fragment.
                if (string.IsNullOrEmpty(upload_part)) continue;
                // First guess for the part's Word end: its length plus one for the closing mark,
                // clamped to endIndex.
                int articleEnd = setArticleEnd(actuallyindex + upload_part.Length + 1, endIndex);
                // Article parts that are empty once invisible characters are removed are skipped.
                // Each one still occupies its own length plus one separator in Word, so the end
                // grows by that much; two skipped parts of length 0 move the end by 2.
                while (string.IsNullOrEmpty(HostHelper.RemoveInvisibleCharas(articleParts[articlePartIndex])))
                {
                    articleEnd += articleParts[articlePartIndex].Length + 1;
                    articlePartIndex++;
                }
                // 标题文章处理
                articleEnd = setArticleEnd(articleEnd, endIndex);
                article_part = articleParts[articlePartIndex];
                Log.Information("Upload part is {0}", upload_part);
                // 当前段落范围
                var articleRange = CurrentDocument.Range(actuallyindex, articleEnd);
                string tempTxt = GetRangeText(articleRange);
                Log.Information("Text is {0}", tempTxt);
                StringBuilder stringBuilder = new StringBuilder();
                string lastStr = string.IsNullOrEmpty(tempTxt) ? "" : tempTxt.Last().ToString();
                if (HostHelper.RemoveInvisibleCharas(tempTxt).Equals(upload_part) && (lastStr == "\r" || lastStr == "\r\u0007" || lastStr == "\u0007" || lastStr == "\u000C" || lastStr == "\u000B"))
                {
                    article_part = tempTxt.Replace("\u0007", "");
                    int tempIndex = actuallyindex;
                    article_part.ToCharArray().ToList().ForEach(x =>
                    {
                        characters.Add(new CorrectionCharacter(x, true, tempIndex));
                        tempIndex++;
                    });
                }
                else
                {
                    // Slow path: characters are read one at a time from the span start. The first
                    // call matches the upload part's characters; later calls, passed "\r", read up
                    // to the next mark. The loop runs at least once and stops when the character
                    // at the new position is a mark.
                    int LowBoundIndex = actuallyindex;
                    var first = CurrentDocument.Range(LowBoundIndex, LowBoundIndex + 1);
                    lastStr = GetRangeText(first);
                    bool isFirst = true;
                    while ((lastStr != "\r" && lastStr != "\r\u0007" && lastStr != "\u0007" && lastStr != "\u000C" && lastStr != "\u000B") || isFirst)
                    {
                        IsTaskCancled(cancellationToken);
                        if (isFirst)
                        {
                            Log.Information("Special text default logic.", tempTxt);
                            GetInvisibleCharacters(ref LowBoundIndex, upload_part, endIndex, stringBuilder, characters, isFirst);
                        }
                        else
                        {
                            Log.Information("Text not contains \\r.", tempTxt);
                            GetInvisibleCharacters(ref LowBoundIndex, "\r", endIndex, stringBuilder, characters, isFirst);
                        }
                        // 获取下一个非空字符
                        first = CurrentDocument.Range(LowBoundIndex, LowBoundIndex + 1);
                        lastStr = GetRangeText(first);
                        isFirst = false;
                    }
                    // GetInvisibleCharacters leaves the closing mark unread. It is appended here,
                    // and the part's end is set just after it.
                    stringBuilder.Append(lastStr);
                    var dirty = stringBuilder.ToString();
                    article_part = dirty.Replace("\u0007", "");
                    articleEnd = setArticleEnd(first.End, endIndex);
                    Log.Information("Article part is {0}", article_part);
                    // A part whose walked text contains PAGEREF _TOC gets no fragment, and the
                    // next part starts after it.
                    if (article_part.ToUpper().Contains("PAGEREF _TOC"))
                    {
                        actuallyindex = articleEnd;
                        Log.Information("String Contains 'PAGEREF _TOC' Struct.");
                        continue;
                    }
                }
                lastRange = articleRange;

                // A fragment with the same article text is looked up in the existing dictionary.
                fragment = dictionary.FindFragmentArticle(article_part, ref fragmentIndex);
                if (fragment == null)
                {
                    fragment = App.CorrectionHostFactory.CreateCorrectionFragment();
                    // actuallyindex and uploadIndex go to the factory by ref, so the next part
                    // starts from the values they come back with.
                    CorrectionRangeAbstract articleCorrectionRange = App.CorrectionHostFactory.CreateCorrectionRange(article_part, ref actuallyindex, -1);
                    articleCorrectionRange.Characters = characters;
                    // 以\r或\v最后驱动段落生成，此时补全末尾\r
                    upload_part = txtReplaced[i] + "\n";
                    // The '\n' removed by the split is restored, so the upload range covers the
                    // mark as well.
                    CorrectionRangeAbstract uploadCorrectionRange = App.CorrectionHostFactory.CreateCorrectionRange(upload_part, ref uploadIndex, -1);
                    fragment.AddCorrectionRange(articleCorrectionRange, uploadCorrectionRange, null, null);
                }
                else if (fragment.ArticleRange.Start != actuallyindex)
                {
                    // A matching fragment found at another position is moved. Its new start comes
                    // from dictionary.IndexOf, its upload span gets the part's normalized length
                    // plus one, and the returned pair gives both next positions.
                    actuallyindex = dictionary.IndexOf(fragment);
                    int[] positions = fragment.SetCorrectionRange(new int[] { actuallyindex, actuallyindex + article_part.Length }, new int[] { uploadIndex, uploadIndex + HostHelper.ReplaceSpecialChars(article_part, false).Length + 1 });
                    actuallyindex = positions[0];
                    uploadIndex = positions[1];
                }
                else
                {
                    // The fragment stands where it stood: both positions move past it.
                    actuallyindex = fragment.ArticleRange.End;
                    uploadIndex = fragment.UploadRange.End;
                }
                fragments.Add(fragment);
                article_part = string.Empty;
                // Advances past the article part used for this fragment so that the two splits
                // stay in step.
                articlePartIndex++;
                viewModel.ProgressValue = (double.Parse(viewModel.ProgressValue.ToString()) + addToProgress);
            }

            // The dictionary is emptied and refilled with this pass's fragments only, in walk
            // order.
            dictionary.Clear();
            // 添加到至词典
            fragments.ForEach(x => dictionary.Add(x));

            // 创建纯文章文件
            File.WriteAllText(App.GetAppSpecialPath(AppdataResourceTypes.Fsc, fileHash, "article.txt"), dictionary.Article);
            File.WriteAllText(App.GetAppSpecialPath(AppdataResourceTypes.Fsc, fileHash, "upload.txt"), dictionary.Text + "\r\r---------------------------------------------------------------------------\r");
            // correction.json is emptied. DoPolishAsync hands its path to the polish request that
            // follows.
            File.WriteAllText(App.GetAppSpecialPath(AppdataResourceTypes.Fsc, fileHash, "correction.json"), "");
            // The entry and its dictionary are registered for the document so DoPolishAsync can
            // find them by FullName.
            App.CorrectionMistakeTemporary.Add(entity, HostProducts.Word);
        }

        /// <summary>
        /// 停止润色任务
        /// </summary>
        /// <param name="taskId"></param>
        public void PolishStop(string taskId)
        {
            // Blocks until the stop request for the given polish task id has completed.
            Service.StopPolishAsync(taskId).Wait();
        }

        /// <summary>
        /// 通用进度条动效处理
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="proBefore"></param>
        /// <param name="step"></param>
        /// <param name="delay"></param>
        /// <param name="max"></param>
        private async Task FakeProgressAsync(IProgressVisualization viewModel, double proBefore, double step, int delay, double max)
        {
            // Animates the progress bar from proBefore toward max, one step every delay
            // milliseconds. ProgressMax is set before the busy check, so a call made while another
            // animation runs only retargets that loop. The loop stops once proBefore + 1 is no
            // longer below ProgressMax, or when the bar shows 99. From 20 toward 25 with step 1,
            // it shows 21, 22, 23 and 24.
            ProgressMax = max;
            if (ProgressAdding)
            {
                return;
            }
            ProgressAdding = true;
            while ((proBefore + 1) < ProgressMax && viewModel.ProgressValue != 99)
            {
                proBefore += step;
                viewModel.ProgressValue = proBefore;
                await Task.Delay(delay);
            }
            ProgressAdding = false;
        }
        #endregion

        #region Correct

        public void CorrectNew(CorrectingViewModel viewModle, CorrectTypes correctType = CorrectTypes.NewLogicType)
        {
            // A local correction server is started first when the medium line setting asks for
            // local correction.
            var level = App.Setting.Systemd.MediumLine.GetValues<MediumLines>();
            if (level == MediumLines.CorrectionLocal || level == MediumLines.LocalConcurrent)
            {
                Service.StartLocalCorrectServer();
            }
            // Ability must be set before the dictionary task starts, because that task tests it
            // for the formula and note abilities. It comes from App.CorrectionType or from the
            // selected mistake types, depending on App.UseCorrectionType.
            Ability = App.UseCorrectionType ? GetAbility(App.CorrectionType) : GetAbility(App.SelectedMistakeTypes);
            ClearMistakes();
            Proof.ViewModel.Initialize(null, false, CorrectionTaskPanelSubdivides.WordSpellingPunctuation);
            CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
            // Fresh queues are made before either task starts, because the producer writes them
            // and the consumer reads them.
            wordsSegments = new ConcurrentQueue<SegmentQueue>();
            phoneticSegments = new ConcurrentQueue<string>();
            // Producer: builds the dictionary and queues text segments of about 10000 characters.
            dictionaryTask = Task.Run(() =>
            {
                GenerateCorrectionDictionaryNew(viewModle, cancelTokenSource);
            }, cancelTokenSource.Token);
            // Consumer: polls both queues, sends the segments and gathers mistakes. Both tasks use
            // one token source.
            Task correctionTask = Task.Run(() =>
            {
                TextCorrectAsync(viewModle, correctType, cancelTokenSource);
            }, cancelTokenSource.Token);
            // Closing the host window also cancels both tasks through the shared token source.
            viewModle.Host.ViewModel.WindowClosingCommand.CommandAction = () =>
            {
                viewModle.Host.ViewModel.DoWindowClosing();
                cancelTokenSource.Cancel();
            };
        }

        /// <summary>
        /// Cuts [fromStart, fromEnd) into the text pieces around the equations (OMath objects) that
        /// lie entirely inside it, in the order the OMaths collection lists them. With 0 to 100 and
        /// equations at 10 to 20 and 50 to 60, the result is (0,10), (20,50), (60,100). An equation
        /// ending exactly at fromEnd leaves a final empty pair.
        /// </summary>
        public List<Tuple<int, int>> GetTextRanges(int fromStart, int fromEnd, CancellationTokenSource cancellationToken = null)
        {
            List<Tuple<int, int>> textRanges = new List<Tuple<int, int>>();
            int correctTextStart = fromStart;
            int correctTextEnd = fromEnd;
            OMaths omaths = CurrentDocument.OMaths;
            int lowIndex = omaths.Count;
            // The OMaths collection is indexed from 1.
            for (int i = 1; i <= lowIndex; i++)
            {
                IsTaskCancled(cancellationToken);
                OMath omath = omaths[i];
                // 截取当前选区的范围内的公式
                if (omath.Range.Start >= fromStart && omath.Range.End <= fromEnd)
                {
                    // Equations that reach outside the range are ignored, and their text stays in
                    // the surrounding piece.
                    if (correctTextStart < omath.Range.Start)
                    {
                        textRanges.Add(Tuple.Create(correctTextStart, omath.Range.Start));
                    }
                    correctTextStart = omath.Range.End;
                }
            }
            if (correctTextStart <= correctTextEnd)
            {
                textRanges.Add(Tuple.Create(correctTextStart, correctTextEnd));
            }
            return textRanges;
        }

        /// <summary>
        /// Concatenates the raw Word text of each piece, so equation text is left out of what is
        /// checked.
        /// </summary>
        public string GetCorrectText(List<Tuple<int, int>> textRanges)
        {
            string correctText = string.Empty;
            foreach (var item in textRanges)
            {
                correctText += GetRangeText(CurrentDocument.Range(item.Item1, item.Item2));
            }
            return correctText;
        }

        /// <summary>
        /// 生成校对词典
        /// </summary>
        public void GenerateCorrectionDictionaryNew(CorrectingViewModel viewModel, CancellationTokenSource cancellationToken = null)
        {
            // Producer side of a correction run. It collects formulas, shapes, inline pictures and
            // tables for the later formula check, and gathers footnotes and endnotes. It then
            // walks the text part by part as GeneratePolishDictinary does. Each part becomes a
            // fragment with four tracks: Word article text, upload text, a format text with page,
            // note and heading placeholders, and a phonetic text. Parts are batched into the
            // queues through AddEnqueue and the tracks are written to files. dictionaryDone is
            // cleared on entry and set only at the very end.
            dictionaryDone = false;
            bool selectionIsAll = CurrentDocument.ActiveWindow.Selection.Start == CurrentDocument.ActiveWindow.Selection.End;
            string fullName = CurrentDocument.FullName;
            Log.Information("Generating the characters' dictionary of {0}.", fullName);
            string fileHash = EncryptUtil.Sha128(fullName);
            Log.Information("File hash is {0}.", fileHash);
            // Selection bounds, or the whole document when nothing is selected. Formulas, pictures
            // and notes outside them are skipped below.
            int selectionStart = selectionIsAll ? 0 : CurrentDocument.ActiveWindow.Selection.Start;
            int selectionEnd = selectionIsAll ? CurrentDocument.Content.End : CurrentDocument.ActiveWindow.Selection.End;
            // 获取需校对的文字范围
            var textRanges = GetTextRanges(selectionStart, selectionEnd, cancellationToken);
            // Equations are cut out of the text to check. They are collected separately below when
            // the formula ability is selected.
            string originText = GetCorrectText(textRanges);
            Log.Information("Origin Article: {0}", originText);
            CorrectionInformationEntity entity = App.GetCorrectionInformation(CurrentDocument.FullName);
            // The transaction id is a hash of the product name and the current time.
            PictureFormulaCorrectionRequestEntity getFormulaEntity = new PictureFormulaCorrectionRequestEntity
            {
                transactionId = EncryptUtil.Sha128($"{App.AssemblyProduct}|{DateTime.Now.ToString()}"),
                listFormulaCheckItemReqDTO = new List<PictureFormulaCorrectionItemEntity>()
            };

            // Empties this document's formula image folder, or creates it, before new images are
            // saved.
            InitCorrectionDictionary();

            #region 获取图片公式
            // Pictures and equations are collected only when Ability holds the formula type's id.
            if (Ability.Split(',').Contains(((int)MistakeTypeAbilities.公式).ToString()))
            {
                // AI-Math数据
                foreach (OMath item in CurrentDocument.OMaths)
                {
                    IsTaskCancled(cancellationToken);
                    try
                    {
                        // 检测是否公式
                        var formulaDetectResult = IsFormula(FormulaImageCorrectionSources.Word, item.Range);
                        // Only equations standing alone on their line, with nothing but control
                        // characters before and after them, are treated as formulas.
                        if (formulaDetectResult)
                        {
                            // With a selection, objects not wholly inside it are skipped.
                            if (!selectionIsAll && (item.Range.Start < CurrentDocument.ActiveWindow.Selection.Start || item.Range.End > CurrentDocument.ActiveWindow.Selection.End))
                                continue;
                            // 生成图片
                            byte[] imgByteArr = (byte[])item.Range.EnhMetaFileBits;
                            using MemoryStream memoryStream = new MemoryStream(imgByteArr);
                            using Image formulaImg = Image.FromStream(memoryStream);
                            // The object's enhanced metafile bits are sent as a base64 data URI
                            // and saved as an image file.
                            string base64String = Convert.ToBase64String(imgByteArr);
                            // html src字符
                            string src = $"data:image/png;base64,{base64String}";
                            // The hash of the image bytes names the saved file.
                            // DoFormulaCorrectAsync later matches results back to items by
                            // comparing each result's Context with this hash.
                            string hash = EncryptUtil.Sha128(imgByteArr);
                            string fileName = App.GetAppSpecialPath(AppdataResourceTypes.Word_Formula, fileHash, $"{hash}_Origin.jpg");
                            Images.SafetySave(formulaImg, fileName);
                            // 添加公式信息列表
                            getFormulaEntity.listFormulaCheckItemReqDTO.Add(new PictureFormulaCorrectionItemEntity
                            {
                                base64Image = src,
                                StartPosition = item.Range.Start,
                                EndPosition = item.Range.End,
                                hash = hash,
                                imageType = ImageCorrectionType.Formula,
                                Source = FormulaImageCorrectionSources.Word
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing object is logged and skipped so the rest are still collected.
                        Log.Error(e, e.Message);
                    }
                }
                // Shape数据
                foreach (Microsoft.Office.Interop.Word.Shape item in currentDocument.Shapes)
                {
                    IsTaskCancled(cancellationToken);
                    try
                    {
                        // Floating shapes are taken only when visible, and they use their anchor's
                        // position. When the anchor yields no metafile bits, the shape is skipped.
                        if (item.Visible == MsoTriState.msoTrue)
                        {
                            if (!selectionIsAll && (item.Anchor.Start < CurrentDocument.ActiveWindow.Selection.Start || item.Anchor.End > CurrentDocument.ActiveWindow.Selection.End))
                                continue;
                            byte[] imgByteArr = (byte[])item.Anchor.EnhMetaFileBits;
                            if (imgByteArr != null)
                            {
                                // 生成图片
                                using MemoryStream memoryStream = new MemoryStream(imgByteArr);
                                using Image formulaImg = Image.FromStream(memoryStream);
                                string base64String = Convert.ToBase64String(imgByteArr);
                                // html src字符
                                string src = $"data:image/png;base64,{base64String}";
                                string hash = EncryptUtil.Sha128(imgByteArr);
                                string fileName = App.GetAppSpecialPath(AppdataResourceTypes.Word_Formula, fileHash, $"{hash}_Origin.jpg");
                                Images.SafetySave(formulaImg, fileName);

                                // 添加公式信息列表
                                getFormulaEntity.listFormulaCheckItemReqDTO.Add(new PictureFormulaCorrectionItemEntity
                                {
                                    base64Image = src,
                                    StartPosition = item.Anchor.Start,
                                    EndPosition = item.Anchor.End,
                                    hash = hash,
                                    imageType = ImageCorrectionType.OtherImage,
                                    Source = FormulaImageCorrectionSources.Word_Shape
                                });
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, e.Message);
                    }
                }
                // InlineShapes数据
                foreach (InlineShape item in currentDocument.InlineShapes)
                {
                    IsTaskCancled(cancellationToken);
                    try
                    {
                        // Inline pictures are taken without a visibility test, at their own range.
                        if (!selectionIsAll && (item.Range.Start < CurrentDocument.ActiveWindow.Selection.Start || item.Range.End > CurrentDocument.ActiveWindow.Selection.End))
                            continue;
                        byte[] imgByteArr = (byte[])item.Range.EnhMetaFileBits;
                        // 生成图片
                        using MemoryStream memoryStream = new MemoryStream(imgByteArr);
                        using Image formulaImg = Image.FromStream(memoryStream);
                        string base64String = Convert.ToBase64String(imgByteArr);
                        // html src字符
                        string src = $"data:image/png;base64,{base64String}";
                        string hash = EncryptUtil.Sha128(imgByteArr);
                        string fileName = App.GetAppSpecialPath(AppdataResourceTypes.Word_Formula, fileHash, $"{hash}_Origin.jpg");
                        Images.SafetySave(formulaImg, fileName);
                        // 添加公式信息列表
                        getFormulaEntity.listFormulaCheckItemReqDTO.Add(new PictureFormulaCorrectionItemEntity
                        {
                            base64Image = src,
                            StartPosition = item.Range.Start,
                            EndPosition = item.Range.End,
                            hash = hash,
                            imageType = ImageCorrectionType.OtherImage,
                            Source = FormulaImageCorrectionSources.Word_InlineShape
                        });
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, e.Message);
                    }
                }
            }
            // Table spans are recorded whether or not the formula ability is selected.
            PictureFormulaCorrectionRequestEntity tableEntity = new PictureFormulaCorrectionRequestEntity
            {
                listFormulaCheckItemReqDTO = new List<PictureFormulaCorrectionItemEntity>()
            };
            foreach (Table table in CurrentDocument.Tables)
            {
                tableEntity.listFormulaCheckItemReqDTO.Add(new PictureFormulaCorrectionItemEntity
                {
                    StartPosition = table.Range.Start,
                    EndPosition = table.Range.End,
                    Source = FormulaImageCorrectionSources.Word_WordTable,
                });
            }
            // Both lists are stored with the entry for the later formula and table checks.
            entity.TableEntity = tableEntity;
            entity.PictureFormulaEntity = getFormulaEntity;
            #endregion

            string origin = originText;
            string article = HostHelper.ReplaceSpecialChars(originText, true);
            // For texts over 10000 normalized characters, the early progress animation is skipped;
            // progress then comes from the per-segment updates in TextCorrectAsync.
            bool tooManyChars = article.Length > 10000;
            if (!tooManyChars)
            {
                // Not awaited: the bar climbs toward 5 while the build goes on.
                FakeProgressAsync(viewModel, 0, 1, 200, 5);
            }
            int endIndex = selectionIsAll ? CurrentDocument.Content.End : CurrentDocument.ActiveWindow.Selection.End;
            // 对于同时含有\r\f\v的因为替换成了\n，所以用此进行分割，保证文章片段和正文片段正确
            string[] splitMarks = new[]
            {
                "\r\u0007",
                "\u0007",
                "\r",
                "\u000B",
                "\u000C"
            };
            string[] articleParts = origin.Split(splitMarks, StringSplitOptions.None);
            string[] txtReplaced = article.Split('\n');
            CorrectionDictionaryAbstract dictionary = entity?.CorrectionDictionary ?? App.CorrectionHostFactory.CreateCorrectionDictionary();
            if (entity.CorrectionDictionary != dictionary)
            {
                entity.CorrectionDictionary = dictionary;
            }

            int articlePartIndex = 0;
            // articleStart tracks the Word position of the next part.
            int actuallyindex = selectionIsAll ? 0 : CurrentDocument.ActiveWindow.Selection.Start;
            // uploadIndex, upStart and upEnd are separate running positions in the upload, format
            // and phonetic tracks, and all start at the selection start.
            int uploadIndex = actuallyindex, upStart = actuallyindex, upEnd = actuallyindex;
            int articleStart = actuallyindex;
            string fragment_placeholders = string.Empty;
            string phonetics = string.Empty;
            string article_part = string.Empty;
            string upload_part = string.Empty;
            #region 取得页码缓存
            // Page of the first character, the starting point for detecting page changes.
            // DeployPagePlaceholder advances it through its ref parameter.
            int pageNumber = GetIndexPageNumber(currentDocument.Range(0, 1));
            List<WordNoteAssembly> oEndnotes = new List<WordNoteAssembly>();
            List<WordNoteAssembly> oFootnotes = new List<WordNoteAssembly>();
            List<WordHeaderFooterAssembly> oHeaderFooters = new List<WordHeaderFooterAssembly>();
            WdEndnoteLocation oEndnoteLocation = CurrentDocument.Endnotes.Location;
            #region 获取尾注
            // Notes are gathered only when Ability holds the notes type's id. Each note is
            // collected in collection order with its displayed number.
            if (Ability.Split(',').Contains(((int)MistakeTypeAbilities.注释).ToString()))
            {
                int index = 0;
                int sectionIndex = 1, pageIndex = 1;
                foreach (Footnote item in CurrentDocument.Footnotes)
                {
                    IsTaskCancled(cancellationToken);
                    var noteArticleRange = item.Range;
                    var noteRange = item.Reference;
                    if (!selectionIsAll && (noteArticleRange.Start < CurrentDocument.ActiveWindow.Selection.Start || noteArticleRange.End > CurrentDocument.ActiveWindow.Selection.End))
                    {
                        continue;
                    }
                    // When numbering restarts per page, index counts the notes on the current page
                    // and restarts at 1 on a new page; footnotes on pages 1, 1 and 2 get 1, 2 and
                    // 1. Per-section numbering works the same way with sections. With continuous
                    // numbering, index stays 0 and GetNote uses the note's own Index.
                    if (CurrentDocument.Footnotes.NumberingRule == WdNumberingRule.wdRestartPage)
                    {
                        // page
                        if (GetIndexPageNumber(noteRange) != pageIndex)
                        {
                            index = 0;
                            pageIndex = GetIndexPageNumber(noteRange);
                        }
                        index++;
                    }
                    else if (currentDocument.Footnotes.NumberingRule == WdNumberingRule.wdRestartSection)
                    {
                        // section
                        if (GetIndexSectionNumber(noteRange) != sectionIndex)
                        {
                            index = 0;
                            sectionIndex = GetIndexSectionNumber(noteRange);
                        }
                        index++;
                    }
                    // Each note keeps its reference text, with the number filled in, and its note
                    // text. Both are kept as Word ranges for later page lookups.
                    var note = GetNote(noteArticleRange, noteRange, currentDocument.Footnotes.NumberStyle, item.Index, NoteTypes.Footnote, index);
                    oFootnotes.Add(note);
                }
                // Endnotes are counted from the start again.
                index = 0; sectionIndex = 1; pageIndex = 1;
                foreach (Endnote item in CurrentDocument.Endnotes)
                {
                    IsTaskCancled(cancellationToken);
                    var noteArticleRange = item.Range;
                    var noteRange = item.Reference;
                    if (!selectionIsAll && (noteArticleRange.Start < CurrentDocument.ActiveWindow.Selection.Start || noteArticleRange.End > CurrentDocument.ActiveWindow.Selection.End))
                    {
                        continue;
                    }
                    // Same counting as for footnotes, using the endnote numbering rule.
                    if (currentDocument.Endnotes.NumberingRule == WdNumberingRule.wdRestartPage)
                    {
                        // page
                        if (GetIndexPageNumber(noteRange) != pageIndex)
                        {
                            index = 0;
                            pageIndex = GetIndexPageNumber(noteRange);
                        }
                        index++;
                    }
                    else if (currentDocument.Endnotes.NumberingRule == WdNumberingRule.wdRestartSection)
                    {
                        // section
                        if (GetIndexSectionNumber(noteRange) != sectionIndex)
                        {
                            index = 0;
                            sectionIndex = GetIndexSectionNumber(noteRange);
                        }
                        index++;
                    }
                    var note = GetNote(noteArticleRange, noteRange, currentDocument.Endnotes.NumberStyle, item.Index, NoteTypes.Endnote, index);
                    oEndnotes.Add(note);
                }
                pageIndex = 1;
            }
            #endregion
            #endregion
            /*词典生成主过程*/
            // 前一个段落
            Range lastRange = null;
            // 当前段落范围
            Range articleRange = CurrentDocument.Range(0, 1);
            // articleRange and the two scratch ranges for BinaryTreeSplitPage are created once
            // before the loop and moved with SetRange afterwards. The scratch ranges must exist
            // before the first split below.
            binaryStartRange = CurrentDocument.Range(0, 1);
            binaryEndRange = CurrentDocument.Range(0, 1);
            double addToProgress = 65.0 / txtReplaced.Length;
            List<string> uploadParts = new List<string>();
            List<string> phoneticParts = new List<string>();
            // Running length of upload text not yet queued. AddEnqueue returns what remains after
            // each batch.
            int dictionarySinceCountWords = 0;
            for (int i = 0; i < txtReplaced.Length; i++)
            {
                IsTaskCancled(cancellationToken);
                // 清理
                fragment_placeholders = string.Empty;
                phonetics = string.Empty;
                List<CorrectionCharacter> characters = new List<CorrectionCharacter>();
                CorrectionFragmentAbstract fragment = null;
                upload_part = txtReplaced[i];
                if (string.IsNullOrEmpty(upload_part)) continue;
                // Same span guess and empty-part skipping as in GeneratePolishDictinary, starting
                // from articleStart.
                int articleEnd = setArticleEnd(articleStart + upload_part.Length + 1, endIndex);
                while (string.IsNullOrEmpty(HostHelper.RemoveInvisibleCharas(articleParts[articlePartIndex])))
                {
                    articleEnd += articleParts[articlePartIndex].Length + 1;
                    articlePartIndex++;
                }
                // 向前兼容处理
                articleEnd = setArticleEnd(articleEnd, endIndex);
                article_part = articleParts[articlePartIndex];
                // 当前段落范围
                articleRange.SetRange(articleStart, articleEnd);
                string tempTxt = GetRangeText(articleRange);

                StringBuilder stringBuilder = new StringBuilder();
                string lastStr = string.IsNullOrEmpty(tempTxt) ? "" : tempTxt.Last().ToString();
                // Same fast path as in GeneratePolishDictinary: an exact match ending in a mark
                // has its characters recorded as visible at consecutive positions.
                if (HostHelper.RemoveInvisibleCharas(tempTxt).Equals(upload_part) && (lastStr == "\r" || lastStr == "\r\u0007" || lastStr == "\u0007" || lastStr == "\u000C" || lastStr == "\u000B"))
                {
                    article_part = tempTxt.Replace("\u0007", "");
                    int tempIndex = articleStart;
                    article_part.ToCharArray().ToList().ForEach(x =>
                    {
                        characters.Add(new CorrectionCharacter(x, true, tempIndex));
                        tempIndex++;
                    });
                }
                else
                {
                    // Slow path through GetInvisibleCharactersNew, moving one reused Range instead
                    // of creating new ranges.
                    int LowBoundIndex = articleStart;
                    var first = CurrentDocument.Range(LowBoundIndex, LowBoundIndex + 1);
                    lastStr = GetRangeText(first);
                    bool isFirst = true;
                    while ((lastStr != "\r" && lastStr != "\r\u0007" && lastStr != "\u0007" && lastStr != "\u000C" && lastStr != "\u000B") || isFirst)
                    {
                        IsTaskCancled(cancellationToken);
                        if (isFirst)
                        {
                            GetInvisibleCharactersNew(ref LowBoundIndex, upload_part, endIndex, stringBuilder, characters, isFirst);
                        }
                        else
                        {
                            GetInvisibleCharactersNew(ref LowBoundIndex, "\r", endIndex, stringBuilder, characters, isFirst);
                        }
                        first.SetRange(LowBoundIndex, LowBoundIndex + 1);
                        lastStr = GetRangeText(first);
                        isFirst = false;
                    }
                    stringBuilder.Append(lastStr);
                    var dirty = stringBuilder.ToString();
                    article_part = dirty.Replace("\u0007", "");
                    articleEnd = setArticleEnd(first.End, endIndex);
                    // Parts whose walked Word text contains PAGEREF _TOC, or TOC, are skipped
                    // unless the upload part contains the same letters. A paragraph whose own
                    // visible text has them is therefore kept.
                    if (article_part.ToUpper().Contains("PAGEREF _TOC") && !upload_part.ToUpper().Contains("PAGEREF _TOC"))
                    {
                        articleStart = articleEnd;
                        Log.Information("String Contains 'PAGEREF _TOC' Struct.");
                        continue;
                    }
                    else if (article_part.ToUpper().Contains("TOC") && !upload_part.ToUpper().Contains("TOC"))
                    {
                        articleStart = articleEnd;
                        Log.Information("String Contains 'TOC' Struct.");
                        continue;
                    }
                }
                // Characters marked visible are the ones matched to the upload text. The first and
                // last of them bound the span used for page detection.
                var visibleChars = characters.Where(x => x.Visible).ToList();
                #region 取得换页标记
                // Page, note and heading placeholders are built only when the
                // MistakeTypeAbilities.标题文章处理 type exists and is not deselected; a Selected value
                // of null counts as selected.
                var pageRefType = App.CorrectionType.FindById((int)MistakeTypeAbilities.标题文章处理);
                if (pageRefType != null && pageRefType.Selected != false)
                {
                    articleRange.SetRange(visibleChars[0].Position, visibleChars[visibleChars.Count - 1].Position + 1);
                    string footnote_placeholder = string.Empty;
                    string endnote_placeholder = string.Empty;
                    // The first part opens the first page with {{Page}}. GeneratePlaceHolder
                    // formats "{{Page}}" to "{Page}" and wraps it back to "{{Page}}".
                    if (i == 0)
                    {
                        lastRange = articleRange;
                        fragment_placeholders += GeneratePlaceHolder("{{Page}}");
                    }
                    string footnote = string.Empty;
                    string endnote = string.Empty;
                    stringBuilder.Clear();
                    // 二叉搜索法查询是否跨页
                    Range[] ranges = BinaryTreeSplitPage(articleRange);
                    List<int> allPage = new List<int>();
                    // The part's span is first cut into pieces that each lie on one page. A part
                    // spanning pages, or starting on a page other than pageNumber, closes pages in
                    // the format text; the last part is left to the else branch.
                    if ((ranges.Length > 1 || GetIndexPageNumber(ranges[0]) != pageNumber) && i < txtReplaced.Length - 1)
                    {
                        bool hasRange = false;
                        foreach (Range range in ranges)
                        {
                            // Pieces on a later page close the previous page with notes, footer
                            // and a new page head before their own text. Pieces on the current
                            // page add their text with heading or list placeholders.
                            string text = GetRangeText(range);
                            // 如果段落跨页，单独处理后面的页的内容
                            if (GetIndexPageNumber(range) > pageNumber)
                            {
                                footnote_placeholder += DeployPagePlaceholder(oFootnotes, oEndnotes
                                , oEndnoteLocation == WdEndnoteLocation.wdEndOfDocument ? WordNoteLocations.ArticleEnd : WordNoteLocations.PageFooter, range
                                , lastRange, ref pageNumber, upload_part, hasRange);
                            }
                            else if (!string.IsNullOrEmpty(text))
                            {
                                footnote_placeholder += DeployNormalText(range, upload_part).Trim(articleSpecialChars);
                                hasRange = true;
                            }
                            // lastRange is the piece before the next one and supplies the footer's
                            // page number.
                            lastRange = range;
                        }
                        fragment_placeholders += footnote_placeholder;
                    }
                    else
                    {
                        // The last part closes the document. With endnotes at the end of the
                        // document, the endnotes and the final footer are emitted and every
                        // {{Page}} in this part's placeholders is removed. Otherwise only
                        // {{/Page}} is added.
                        if (i == txtReplaced.Length - 1)
                        {
                            // 如果还是最后一段，那么读取尾页
                            if (oEndnoteLocation == WdEndnoteLocation.wdEndOfDocument)
                            {
                                // 获取文章尾部索引，避免部分情况下获取不到尾部，上面使用的文章尾部为调用时状态的索引，这里使用当时的索引
                                articleRange.SetRange(articleRange.Start, CurrentDocument.Content.End);
                                fragment_placeholders += DeployPagePlaceholder(oFootnotes, oEndnotes
                                    , oEndnoteLocation == WdEndnoteLocation.wdEndOfDocument ? WordNoteLocations.ArticleEnd : WordNoteLocations.PageFooter, articleRange
                                    , articleRange, ref pageNumber, upload_part, false);
                                fragment_placeholders = fragment_placeholders.Replace("{{Page}}", "");
                            }
                            else
                            {
                                fragment_placeholders += GeneratePlaceHolder("{{/Page}}");
                            }
                        }
                        else
                        {
                            // 否则处理片段情况
                            string text = string.Empty;
                            // For a part on the current page, the range is shrunk from the left.
                            // It starts at the last offset of upload_part in article_part and
                            // moves one character per pass until upload_part is found at offset 0
                            // or not at all, so DeployNormalText sees only that text.
                            var lastIndex = article_part.LastIndexOf(upload_part);
                            while (GetRangeText(articleRange).LastIndexOf(upload_part) > 0)
                            {
                                articleRange.SetRange(lastIndex + articleStart, articleEnd);
                                lastIndex++;
                            }
                            fragment_placeholders += DeployNormalText(articleRange, upload_part);
                        }
                    }
                }
                #endregion
                /*分词处理*/
                var phoneticType = App.CorrectionType.FindByAbility((int)MistakeTypeAbilities.拼音校对);
                if (phoneticType != null && phoneticType.Selected != false && upload_part.Contains("\u0015"))
                {
                    articleRange.SetRange(articleStart, articleEnd);
                    if (articleRange.Fields.Count > 0)
                    {
                        phonetics = string.Empty;
                        int searchFrom = 0;
                        foreach (Field field in articleRange.Fields)
                        {
                            // IsPhonetic parses the field code. For EQ \o fields it returns the
                            // base text and its reading.
                            bool isPhonetic = IsPhonetic(field, out string codeText, out string text, out string phonetic);
                            // Every field, phonetic or not, has its end mark in the upload text,
                            // so each one finds its own mark. searchFrom walks past the marks
                            // already handled.
                            searchFrom = upload_part.IndexOf("\u0015", searchFrom);
                            if (isPhonetic)
                            {
                                // The phonetic track starts as a copy of the article text at the
                                // part's first phonetic field.
                                if (string.IsNullOrEmpty(phonetics))
                                {
                                    phonetics = article_part;
                                }
                                codeText = "\n" + codeText + "\u0015";
                                var replace = phonetics.IndexOf(codeText);
                                // Each phonetic field's end mark in the upload text is replaced by
                                // the base text.
                                if (searchFrom >= 0)
                                {
                                    upload_part = upload_part.Remove(searchFrom, 1);
                                    upload_part = upload_part.Insert(searchFrom, text);
                                }
                                if (replace >= 0)
                                {
                                    phonetics = phonetics.Remove(replace, codeText.Length);
                                    phonetics = phonetics.Insert(replace, string.Format("{0}{1}", text, phonetic));
                                }
                            }
                            searchFrom++;
                        }
                        phonetics = phonetics.Trim();
                    }
                }
                lastRange = articleRange;

                fragment = App.CorrectionHostFactory.CreateCorrectionFragment();
                // The article range starts at the old articleStart, which is passed by ref as
                // articleEnd. articleStart moves to just after the last character read, so the
                // next part starts there.
                articleEnd = articleStart;
                articleStart = characters.Last().Position + 1;
                CorrectionRangeAbstract articleCorrectionRange = App.CorrectionHostFactory.CreateCorrectionRange(article_part, ref articleEnd, -1);
                articleCorrectionRange.Characters = characters;
                // 以\r或\v最后驱动段落生成，此时补全末尾\r
                upload_part += "\n";
                // The upload range spans uploadIndex to uploadIndex plus the part's length
                // including '\n'. uploadIndex goes to the factory by ref.
                CorrectionRangeAbstract uploadCorrectionRange = App.CorrectionHostFactory.CreateCorrectionRange(upload_part, ref uploadIndex, uploadIndex + upload_part.Length);
                fragment_placeholders += "\n";
                // The format track gets a range only when the placeholders are not blank. It runs
                // on its own position, upStart.
                CorrectionRangeAbstract placeholderCorrectionRange = string.IsNullOrEmpty(fragment_placeholders.Trim()) ? null : App.CorrectionHostFactory.CreateCorrectionRange(fragment_placeholders, ref upStart, upStart + fragment_placeholders.Length);
                // Parts without phonetic fields use their upload text as the phonetic track, so
                // the phonetic text stays aligned part by part. Any part with non-blank text
                // therefore gets a phonetic range below.
                phonetics = string.IsNullOrEmpty(phonetics.Trim()) ? upload_part : phonetics + "\n";
                CorrectionRangeAbstract phoneticCorrectionRange = string.IsNullOrEmpty(phonetics.Trim()) ? null : App.CorrectionHostFactory.CreateCorrectionRange(phonetics, ref upEnd, upEnd + phonetics.Length);
                fragment.AddCorrectionRange(articleCorrectionRange, uploadCorrectionRange, placeholderCorrectionRange, phoneticCorrectionRange);
                // Fragments are added in document order as parts finish.
                dictionary.Add(fragment);
                article_part = string.Empty;
                articlePartIndex++;
                uploadParts.Add(upload_part);
                phoneticParts.Add(phonetics);
                // Lengths include the appended '\n'. AddEnqueue compares this count with 10000,
                // and the last part flushes everything left.
                dictionarySinceCountWords += upload_part.Length;
                // 如果累计结果大于一万，执行校对
                dictionarySinceCountWords = AddEnqueue(uploadParts, dictionarySinceCountWords, i == txtReplaced.Length - 1, phoneticParts);
            }
            // Flushes whatever the loop left buffered, for example when the last part was empty or
            // skipped and never reached AddEnqueue with isLast set.
            dictionarySinceCountWords = AddEnqueue(uploadParts, dictionarySinceCountWords, uploadParts.Any(), phoneticParts);

            // 创建纯文章文件
            File.WriteAllText(App.GetAppSpecialPath(AppdataResourceTypes.Fsc, fileHash, "article.txt"), dictionary.Article);
            // Each track is written to its own file under the document's hash, and correction.json
            // is emptied for the correction requests.
            File.WriteAllText(App.GetAppSpecialPath(AppdataResourceTypes.Fsc, fileHash, "format.txt"), dictionary.Format);
            File.WriteAllText(App.GetAppSpecialPath(AppdataResourceTypes.Fsc, fileHash, "phonetic.txt"), dictionary.Phonetic);
            File.WriteAllText(App.GetAppSpecialPath(AppdataResourceTypes.Fsc, fileHash, "upload.txt"), dictionary.Text + "\r\r---------------------------------------------------------------------------\r");
            File.WriteAllText(App.GetAppSpecialPath(AppdataResourceTypes.Fsc, fileHash, "correction.json"), "");
            if (!tooManyChars)
            {
                // For short texts the bar is animated toward 70, and then the build is marked
                // done. TextCorrectAsync may stop polling as soon as dictionaryDone is true and
                // the queue is empty.
                FakeProgressAsync(viewModel, viewModel.ProgressValue, 1, 200, 70);
            }
            dictionaryDone = true;
            Log.Information("Dictionary Done");
        }

        /// <summary>
        /// Turns buffered parts into segments for the consumer. Batches are cut while the buffered
        /// length is at least 10000, or, when isLast is set, until the buffer is empty. Each batch
        /// takes whole parts while the total stays at or below 10000, and a part of 10000 or more
        /// goes alone. With parts of 6000, 3000 and 2500 (11500 buffered), one batch of 9000 is
        /// queued and 2500 remain. On the last call, a second batch of 2500 follows.
        /// </summary>
        private int AddEnqueue(List<string> uploadWords, int accrueLength, bool isLast, List<string> phoneticSentences)
        {
            while (uploadWords.Any() && (accrueLength >= 10000) || (isLast && uploadWords.Any()))
            {
                string tempString = string.Empty;
                string tempPhonetic = string.Empty;
                while (uploadWords.Any())
                {
                    if (tempString.Length + uploadWords[0].Length <= 10000)
                    {
                        tempString += uploadWords[0];
                        uploadWords.RemoveAt(0);
                        // The phonetic list is consumed in lockstep, so each text segment pairs
                        // with the phonetic text of the same parts.
                        tempPhonetic += phoneticSentences[0];
                        phoneticSentences.RemoveAt(0);
                    }
                    else if (string.IsNullOrEmpty(tempString) && uploadWords[0].Length >= 10000)
                    {
                        tempString += uploadWords[0];
                        uploadWords.RemoveAt(0);
                        tempPhonetic += phoneticSentences[0];
                        phoneticSentences.RemoveAt(0);
                    }
                    else
                    {
                        break;
                    }
                }
                // The return value is the length still buffered after the queued batches.
                accrueLength -= tempString.Length;
                // A segment is marked last only when this is the final call and the batch took the
                // last buffered part.
                SegmentQueue segment = new SegmentQueue()
                {
                    IsLast = isLast && !uploadWords.Any(),
                    TextSegment = tempString
                };
                wordsSegments.Enqueue(segment);
                phoneticSegments.Enqueue(tempPhonetic);
            }
            return accrueLength;
        }

        /// <summary>
        /// 校对文本
        /// </summary>
        private async void TextCorrectAsync(CorrectingViewModel viewModel, CorrectTypes correctType = CorrectTypes.NewLogicType, CancellationTokenSource cancellationToken = null)
        {
            // Consumer side of a correction run. It polls the segment queues every 500 ms, sends
            // each text and phonetic segment to the service, and relocates results through the
            // document's dictionary into Word mistakes. Once the producer is done and the queue is
            // drained, it may run the formula and format checks, fills the pane, saves the
            // mistakes and sets progress to 100. Failures are reported through the view model. An
            // empty document closes the host window with a message box, and cancellation only
            // logs.
            try
            {
                string fileHash = EncryptUtil.Sha128(currentDocument.FullName);
                string textToCorrect = GetRangeText(currentDocument.Content).TrimEnd();
                if (string.IsNullOrEmpty(textToCorrect))
                {
                    // An empty document is reported through ArgumentNullException, whose single
                    // argument is its ParamName. The matching catch closes the host window and
                    // shows that name.
                    throw new ArgumentNullException("校对文本为空");
                }

                bool CorrectAllText = CurrentDocument.ActiveWindow.Selection.Start == CurrentDocument.ActiveWindow.Selection.End;
                string originArticle = CorrectAllText ? GetRangeText(CurrentDocument.Content) : GetRangeText(CurrentDocument.ActiveWindow.Selection.Range);
                // The expected segment count is one more than the number of full 10000-character
                // blocks, so 25000 characters predict 3.
                int charsCount = originArticle.ReplaceSpecialChars(true).Length;
                // API限制，一万字符切分
                int predictTotal = 1 + charsCount / 10000;
                if (predictTotal > 1)
                {
                    FakeProgressAsync(viewModel, 0, 1, 200, 0);
                }
                // 校对结果列表
                List<CorrectionMistake> mistakes = new List<CorrectionMistake>();
                string errorMessage = string.Empty;
                // The same task id is sent with every segment of this run.
                string taskId = DebugHelper.GetUniqueKey();
                // Text and phonetic results are relocated with separate offsets. Each offset
                // advances by the length of what was sent on its own track, and both start at the
                // selection start.
                int offset = CorrectAllText ? 0 : CurrentDocument.ActiveWindow.Selection.Start;
                int phoneticOffset = CorrectAllText ? 0 : CurrentDocument.ActiveWindow.Selection.Start;
                int start = CorrectAllText ? 0 : CurrentDocument.ActiveWindow.Selection.Start;
                string text = HostHelper.ReplaceSpecialChars(CorrectAllText ? CurrentDocument.Content.Text : CurrentDocument.ActiveWindow.Selection.Range.Text, true);
                int totalLength = text.Length;
                // The Extend value of the minimal-change type, when that type exists, is passed
                // with each request; otherwise an empty string is passed.
                var correctTypeModel = App.CorrectionType.FindByAbility((int)MistakeTypeAbilities.最小化修改);
                string minimal = string.Empty;
                if (correctTypeModel != null)
                {
                    minimal = correctTypeModel.Extend;
                }
                // 循环状态轮询
                bool hasError = false;
                int page = 1;
                while (true)
                {
                    IsTaskCancled(cancellationToken);
                    await Task.Delay(500);
                    // A failed producer never sets dictionaryDone: its error ends the run.
                    if (dictionaryTask.IsFaulted)
                    {
                        throw dictionaryTask.Exception.InnerException;
                    }
                    int total = predictTotal;
                    // The normal end of the loop. An empty queue while the producer is still
                    // running just waits for the next poll.
                    if (dictionaryDone && wordsSegments.IsEmpty)
                    {
                        Log.Information("dictionaryDone && wordsSegments.IsEmpty");
                        break;
                    }
                    if (wordsSegments.TryDequeue(out SegmentQueue section))
                    {
                        // When the producer flags this segment as last, or is done and the queue
                        // is now empty, the index built by DebugHelper.GetIndex uses the actual
                        // page count as its total instead of the prediction.
                        if (section.IsLast || (dictionaryDone && wordsSegments.IsEmpty))
                        {
                            total = page;
                            Log.Information("实际总分段数{0}", page);
                        }

                        // 执行校对
                        await Task.Run(() =>
                        {
                            Service.retryTime = 0;
                            string index = DebugHelper.GetIndex(page, total);
                            // Blocks the worker until the reply for this segment arrives.
                            var result = Service.CorrectAsync(section.TextSegment, this.Ability, "", taskId, index, App.GetAppSpecialPath(AppdataResourceTypes.Fsc, fileHash, "correction.json"), currentDocument.FullName, minimal).Result;
                            CorrectBriefResult correctResult = result as CorrectBriefResult;
                            // The dictionary is looked up again for every segment.
                            CorrectionDictionaryAbstract dictionary = App.CorrectionMistakeTemporary.FindName(CurrentDocument.FullName, HostProducts.Word)?.CorrectionDictionary;
                            if (correctResult != null && correctResult.code == HttpStatusCode.OK)
                            {
                                List<CorrectionMistake> correctionMistakes = new List<CorrectionMistake>();
                                // Plain mistakes and important notes are merged and sorted by
                                // start, so relocation walks the dictionary in ascending order.
                                if (correctResult.checklist.Any())
                                    correctionMistakes.AddRange(correctResult.checklist);
                                if (correctResult.importantnote.Any())
                                {
                                    correctionMistakes.AddRange(correctResult.importantnote);
                                }
                                correctionMistakes.Sort((CorrectionMistake x, CorrectionMistake y) => { return x.PositionStart.CompareTo(y.PositionStart); });
                                foreach (var item in correctionMistakes)
                                {
                                    // Positions are mapped from the Upload track back to Word,
                                    // adding offset, the length of text already sent.
                                    dictionary.Relocate(item, offset, false, "Upload");
                                    CorrectionMistake mistakeReal = null;
                                    // checklist items become WordCorrectionMistake and
                                    // importantnote items become WordSpeechCorrectionMistake.
                                    // Items that cannot be placed get negative positions and are
                                    // dropped with a warning.
                                    if (correctResult.checklist.Contains(item))
                                    {
                                        if (item.PositionEnd >= 0 && item.PositionStart >= 0)
                                        {
                                            var range = CurrentDocument.Range(item.PositionStart, item.PositionEnd);
                                            mistakeReal = item.Clone<WordCorrectionMistake>();
                                            mistakeReal.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
                                            mistakes.Add(mistakeReal);
                                        }
                                        else
                                        {
                                            Log.Warning("CorrectionMistake {0} abandoned, location failed.", item);
                                        }
                                    }
                                    else
                                    {
                                        if (item.PositionEnd >= 0 && item.PositionStart >= 0)
                                        {
                                            var range = CurrentDocument.Range(item.PositionStart, item.PositionEnd);
                                            mistakeReal = item.Clone<WordSpeechCorrectionMistake>();
                                            mistakeReal.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
                                            mistakes.Add(mistakeReal);
                                        }
                                        else
                                        {
                                            Log.Warning("CorrectionMistake {0} abandoned, location failed.", item);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A non-OK or missing reply stops the run, and errorMessage is
                                // shown at the end instead of mistakes.
                                errorMessage = result.GetMessage();
                                hasError = true;
                            }
                        });
                        if (hasError)
                        {
                            break;
                        }
                        // The offset moves by the Word-text length of the segment just checked, as
                        // measured by StringHelper.GetWordTextLength.
                        offset += StringHelper.GetWordTextLength(section.TextSegment);
                        Log.Information("总字符数{0}，预计分{1}段校对，当前第{2}段", charsCount, predictTotal, page);
                        page++;

                        // ProgressControl
                        if (predictTotal > 1)
                        {
                            // The arithmetic is integer. With 3 predicted segments, after the
                            // first segment page is 2 and the bar heads for 2 * 100 / 3 = 66; from
                            // the last predicted page on, it heads for 99.
                            double progressValue = page < predictTotal ? page * 100 / predictTotal : 99;
                            FakeProgressAsync(viewModel, viewModel.ProgressValue, 1, 1000, progressValue);
                            // The CharsCount shown to the user drops by the segment length.
                            viewModel.CharsCount -= section.TextSegment.Length;
                        }
                        else
                        {
                            // A single-segment run climbs toward 80, leaving the rest for the end.
                            FakeProgressAsync(viewModel, viewModel.ProgressValue, 1, 1000, 80);
                        }
                    }
                    var phoneticCorrectionType = App.CorrectionType.FindByAbility((int)MistakeTypeAbilities.拼音校对);
                    // TryDequeue runs before the type test. When phonetic checking is off, each
                    // phonetic segment is still taken and dropped, keeping the two queues in step.
                    if (phoneticSegments.TryDequeue(out string phoneticText) && phoneticCorrectionType != null && phoneticCorrectionType.Selected != false)
                    {
                        await Task.Run(() =>
                        {
                            var result = Service.PhoneticCorrectAsync(phoneticText).Result;
                            CorrectBriefResult correctResult = result as CorrectBriefResult;
                            CorrectionDictionaryAbstract dictionary = App.CorrectionMistakeTemporary.FindName(CurrentDocument.FullName, HostProducts.Word)?.CorrectionDictionary;
                            if (correctResult != null && correctResult.code == HttpStatusCode.OK)
                            {
                                List<CorrectionMistake> correctionMistakes = new List<CorrectionMistake>();
                                if (correctResult.checklist.Any())
                                    correctionMistakes.AddRange(correctResult.checklist);
                                correctionMistakes.Sort((CorrectionMistake x, CorrectionMistake y) => { return x.PositionStart.CompareTo(y.PositionStart); });
                                foreach (var item in correctionMistakes)
                                {
                                    // Phonetic results are relocated on the Phonetic track with
                                    // their own offset.
                                    dictionary.Relocate(item, phoneticOffset, true, "Phonetic");
                                    if (item.PositionEnd >= 0 && item.PositionStart >= 0)
                                    {
                                        var range = CurrentDocument.Range(item.PositionStart, item.PositionEnd);
                                        var mistake = item.Clone<WordCorrectionMistake>();
                                        mistake.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
                                        // A phonetic mistake at the same span as one already found
                                        // is not added again.
                                        if (mistakes.Find(x => x.PositionEnd == item.PositionEnd && x.PositionStart == item.PositionStart) == null)
                                        {
                                            mistakes.Add(mistake);
                                        }
                                    }
                                    else
                                    {
                                        Log.Warning("CorrectionMistake {0} abandoned, location failed.", item);
                                    }
                                }
                            }
                            else
                            {
                                errorMessage = result.GetMessage();
                                hasError = true;
                            }
                        });
                        if (hasError)
                        {
                            break;
                        }
                        // Phonetic offsets advance by the length of the phonetic segment just
                        // checked, the track that its positions are relocated on. The page and the
                        // characters still waiting were counted with its text segment.
                        phoneticOffset += StringHelper.GetWordTextLength(phoneticText);
                        Log.Information("拼音校对总字符数{0}，预计分{1}段校对，当前第{2}段", charsCount, predictTotal, page - 1);

                        // ProgressControl
                        if (predictTotal > 1)
                        {
                            double progressValue = page < predictTotal ? page * 100 / predictTotal : 99;
                            FakeProgressAsync(viewModel, viewModel.ProgressValue, 1, 1000, progressValue);
                        }
                        else
                        {
                            FakeProgressAsync(viewModel, viewModel.ProgressValue, 1, 1000, 80);
                        }
                    }
                }
                Task formatResult = null;
                Task formulaResult = null;
                // Formula and format checks run only on the Interior update branch, side by side
                // on the thread pool.
                if (App.Setting.Systemd.Publishment.UpdateBranch.GetValues<UpgradeBranches>() == UpgradeBranches.Interior)
                {
                    formulaResult = Task.Run(() =>
                    {
                        return DoFormulaCorrectAsync();
                    });
                    formatResult = Task.Run(() =>
                    {
                        return DoFormatCorrectAsync();
                    });
                }
                // Wait for both checks, started or not, when no error was met; an exception of
                // either then ends the run.
                if (formatResult != null && !hasError)
                {
                    Task.WaitAll(new Task[] { formatResult, formulaResult });
                }
                if (mistakes.Count > 0 && !hasError)
                {
                    mistakes.Sort((CorrectionMistake x, CorrectionMistake y) => { return x.PositionStart.CompareTo(y.PositionStart); });
                    Log.Information("错误总数：{0}", mistakes.Count);
                    // A single-segment run finishes the bar here.
                    if (predictTotal == 1)
                    {
                        FakeProgressAsync(viewModel, viewModel.ProgressValue, 1, 1000, 100);
                    }

                    // The pane is filled on the UI thread of the view model's control.
                    viewModel.Control.Dispatcher.Invoke(new Action(() =>
                    {
                        Proof.ViewModel.Initialize(mistakes);
                    }));
                    viewModel.Chronograph.Count();
                    viewModel.MistakeList = mistakes;
                    viewModel.CorrectMessage = "暂无错误";
                    viewModel.CorrectStatus = TaskPanelStatusEum.FoundMistakes;
                }
                else
                {
                    viewModel.Chronograph.Count();
                    // With no error and no mistakes, the pane is still initialized, with the empty
                    // list.
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        viewModel.Control.Dispatcher.Invoke(new Action(() =>
                        {
                            Proof.ViewModel.Initialize(mistakes);
                        }));
                        viewModel.CorrectMessage = "暂无错误";
                        viewModel.CorrectStatus = TaskPanelStatusEum.FoundMistakes;
                    }
                    else
                    {
                        viewModel.CorrectMessage = errorMessage;
                        viewModel.CorrectStatus = TaskPanelStatusEum.Error;
                    }
                }
                // This runs after service errors as well. The pane's WordCorrectionMistake items
                // are saved, or the stored entry is removed when there are none.
                SaveCorrectionMistake();
                // 激活
                Proof.ViewModel.Actived();
                viewModel.ProgressValue = 100;
            }
            catch (ArgumentNullException ex)
            {
                // The host window is closed on its UI thread before the message box is shown.
                viewModel.Control.Dispatcher.Invoke(new Action(() =>
                {
                    viewModel.Host.Close();
                }));
                MessageBox.Show(ex.ParamName, App.Setting.Systemd.PackageName.Values, MessageBoxButton.OK);
            }
            catch (TaskCanceledException ex)
            {
                Log.Error(ex, "User interrupted correction processions.");
            }
            catch (Exception ex)
            {
                string uploadTransId = Service.UploadErrLogAsync(ex.Message, ex).Result;
                string message = string.Format("校对异常，错误代码：003_{0}", uploadTransId);
                viewModel.CorrectMessage = message;
                viewModel.CorrectStatus = TaskPanelStatusEum.Error;
                Log.Error(ex, message);
            }
        }

        private async Task DoFormulaCorrectAsync()
        {
            // Checks the pictures and equations gathered by the dictionary build, in requests of
            // up to 10 items. Each formula result is matched to items whose image hash equals its
            // Context, re-checked with IsFormula at the stored position, and turned into a
            // WordFormulaCorrectionMistake. That mistake carries the original image and, when the
            // reply includes them, a suggestion and a corrected image. The list goes to the pane's
            // WordFormula section. Exceptions are rethrown, so Task.WaitAll in TextCorrectAsync
            // raises them.
            try
            {
                // 获取正文的公式、图片
                CorrectionInformationEntity dictionary = App.CorrectionMistakeTemporary.FindName(CurrentDocument.FullName, HostProducts.Word);
                PictureFormulaCorrectionRequestEntity entity = dictionary.PictureFormulaEntity;
                List<CorrectionMistake> formulaMistakes = new List<CorrectionMistake>();
                // 如果只校验了错别字则跳过图片和公式校验
                // 分段校验图片中文字, 遍历公式信息列表
                Range currRange;
                string[] ablities = Ability.Split(',');
                if (ablities.Contains(((int)MistakeTypeAbilities.公式).ToString()))
                {
                    for (int i = 0; i < entity.listFormulaCheckItemReqDTO.Count;)
                    {
                        PictureFormulaCorrectionRequestEntity partEntity = new PictureFormulaCorrectionRequestEntity();
                        List<PictureFormulaCorrectionItemEntity> partEntityList = new List<PictureFormulaCorrectionItemEntity>();
                        // 25 items are sent as 10, 10 and 5. Exactly 20 items are sent as 10 and
                        // 10, because the last full batch is taken by the else branch.
                        if (i + 10 < entity.listFormulaCheckItemReqDTO.Count)
                        {
                            partEntityList = entity.listFormulaCheckItemReqDTO.Skip(i).Take(10).ToList();
                            i = i + 10;
                        }
                        else
                        {
                            partEntityList = entity.listFormulaCheckItemReqDTO.Skip(i).ToList();
                            i = entity.listFormulaCheckItemReqDTO.Count;
                        }
                        partEntity.listFormulaCheckItemReqDTO = partEntityList;
                        var correctResult = Service.FormulaPictureCorrectAsync(partEntity).Result;
                        if (correctResult != null && correctResult.Count > 0)
                        {
                            foreach (var correctionMistake in correctResult)
                            {
                                // Only results of the formula type are used. Other types in the
                                // reply are ignored.
                                if (correctionMistake.Type.id == (int)MistakeTypeAbilities.公式)
                                {
                                    var tempSearchResults = entity.listFormulaCheckItemReqDTO.Where(x => x.hash == correctionMistake.Context).GroupBy(x => x.hash);
                                    foreach (IGrouping<string, PictureFormulaCorrectionItemEntity> group in tempSearchResults)
                                    {
                                        var searchList = group.ToArray();
                                        for (var n = 0; n < searchList.Length; n++)
                                        {
                                            var search = searchList[n];
                                            Log.Information("Formula {0} calculating.", search.hash);
                                            currRange = CurrentDocument.Range(search.StartPosition, search.EndPosition);
                                            Log.Information("Formula position is between {0} and {1}.", search.StartPosition, search.EndPosition);
                                            // 检测是否公式
                                            var isFormula = IsFormula(search.Source, currRange);
                                            // An item whose position no longer holds a standalone
                                            // object is skipped.
                                            Log.Information("{0} is a formula? {1}", search.hash, isFormula);
                                            if (isFormula)
                                            {
                                                // 添加集合
                                                WordFormulaCorrectionMistake formulaCorrectionMistake = correctionMistake.Clone<WordFormulaCorrectionMistake>();
                                                string fileHash = EncryptUtil.Sha128(currentDocument.FullName);
                                                // 获取原始图片
                                                formulaCorrectionMistake.FileHash = fileHash;
                                                // Word carries two parts separated by '┃', and only
                                                // the first is kept.
                                                string[] wordSplit = correctionMistake.Word.Split(new char[] { '┃' });
                                                formulaCorrectionMistake.Word = wordSplit[0];
                                                string tempFilePath = Path.Combine(App.AppPath, "Word\\Formula", fileHash, formulaCorrectionMistake.Context + "_Origin.jpg");
                                                // The original image is read from App.AppPath,
                                                // Word\Formula, the document's hash and
                                                // '<hash>_Origin.jpg'.
                                                formulaCorrectionMistake.OriginalFormula = Images.LoadImage(tempFilePath);
                                                // 公式类型新逻辑返回字符串`A┃B`结构，A为新格式公式，B为图片结构
                                                string[] suggestSplit = correctionMistake.Suggestions[0].Suggestion.Split(new char[] { '┃' });
                                                // Two empty halves mean no suggestion. Otherwise the
                                                // first half is the suggestion and the second is a
                                                // base64 PNG image, which is decoded and saved as
                                                // '<hash>_Corrected.jpg'.
                                                if (string.IsNullOrEmpty(suggestSplit[0]) && string.IsNullOrEmpty(suggestSplit[1]))
                                                {
                                                    formulaCorrectionMistake.Suggestions = new List<CorrectionMistakeSuggestion> { };
                                                }
                                                else
                                                {
                                                    formulaCorrectionMistake.Suggestions = new List<CorrectionMistakeSuggestion> { new CorrectionMistakeSuggestion(suggestSplit[0], 0.0) };
                                                    tempFilePath = Path.Combine(App.AppPath, "Word\\Formula", fileHash, formulaCorrectionMistake.Context + "_Corrected.jpg");
                                                    formulaCorrectionMistake.CorrectedFormula = Images.Base64StringToImage(suggestSplit[1], System.Drawing.Imaging.ImageFormat.Png);
                                                    Images.SafetySave(formulaCorrectionMistake.CorrectedFormula, tempFilePath);
                                                }
                                                formulaCorrectionMistake.SetRanges(new Type[] { typeof(Range) }, new object[] { currRange });
                                                formulaMistakes.Add(formulaCorrectionMistake);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The list is pushed to the pane's WordFormula section from this worker thread.
                Proof.ViewModel.Initialize(formulaMistakes, false, CorrectionTaskPanelSubdivides.WordFormula);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private async Task DoFormatCorrectAsync()
        {
            try
            {
                // Sends the dictionary's format track, with its page, note and heading
                // placeholders, to the format check and turns the results into Word mistakes by
                // type name. Results named 序号, 文献 and 章节 are relocated and then placed with
                // LocateMistake. 注释 results index into the document's footnotes or endnotes.
                // Results with the same type and span are merged by joining their descriptions.
                // Results that cannot be placed are logged and skipped. Exceptions are logged and
                // rethrown to Task.WaitAll.
                CorrectionDictionaryAbstract dictionary = App.CorrectionMistakeTemporary.FindName(CurrentDocument.FullName, HostProducts.Word)?.CorrectionDictionary;
                var text = dictionary.Format.Replace("\uD835", "").Replace('\u001E', '-');
                var correctResult = Service.FormatCorrectAsync(text, Ability).Result;
                // 要复位，
                dictionary.LocateIndex = 0;
                List<CorrectionMistake> formatMistakes = new List<CorrectionMistake>();
                if (correctResult != null && correctResult.Any())
                {
                    // Sorted by start, so relocation from LocateIndex 0 proceeds in ascending
                    // order.
                    correctResult.Sort((CorrectionMistake x, CorrectionMistake y) => { return x.PositionStart.CompareTo(y.PositionStart); });
                    foreach (var item in correctResult)
                    {
                        // 保存原始位置，用于调试
                        int originStart = item.PositionStart;
                        // 定位
                        Range range = null;
                        CorrectionMistake mistake = null;
                        JObject extends = null;
                        // Extends holds JSON. It is parsed only when present, and the 章节 and 注释
                        // branches read fields from it.
                        if (!string.IsNullOrEmpty(item.Extends))
                        {
                            extends = JObject.Parse(item.Extends);
                        }
                        switch (item.Type.name)
                        {
                            case "序号":
                            case "文献":
                            case "章节":
                                // Positions come from the format track, and Relocate maps them
                                // back with no offset.
                                dictionary.Relocate(item, 0, true);
                                if (item.PositionStart >= 0 && item.PositionEnd >= 0)
                                {
                                    if (item.Type.name == "序号")
                                    {
                                        // LocateMistake checks the exact span and falls back to a
                                        // small window. Its exceptions end the whole format check.
                                        range = LocateMistake(item.PositionStart, item.PositionEnd, item.WordHtml);
                                        var articleMistake = item.Clone<WordChartCorrectionMistake>();
                                        articleMistake.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
                                        mistake = articleMistake;
                                    }
                                    else if (item.Type.name == "文献")
                                    {
                                        range = LocateMistake(item.PositionStart, item.PositionEnd, item.WordHtml);
                                        var articleMistake = item.Clone<WordLiteratureCorrectionMistake>();
                                        articleMistake.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
                                        mistake = articleMistake;
                                    }
                                    else if (item.Type.name == "章节")
                                    {
                                        range = LocateMistake(item.PositionStart, item.PositionEnd, item.WordHtml);
                                        var articleMistake = item.Clone<WordChapterCorrectionMistake>();
                                        // Outline level, page, node id and parent id are read from
                                        // Extends as integers.
                                        articleMistake.outlineLevel = int.Parse(extends["level"].ToString());
                                        articleMistake.pageNum = int.Parse(extends["pageNum"].ToString());
                                        articleMistake.nodeId = int.Parse(extends["nodeId"].ToString());
                                        articleMistake.parentId = int.Parse(extends["parentId"].ToString());
                                        articleMistake.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
                                        mistake = articleMistake;
                                    }
                                }
                                break;
                            case "注释":
                                {
                                    var noteMistake = item.Clone<WordNoteCorrectionMistake>();
                                    int index = 0;
                                    // For 注释 results, PositionStart is a zero-based index into the
                                    // footnotes or the endnotes, chosen by type id. No match
                                    // leaves the range null.
                                    noteMistake.pageNum = int.Parse(extends["pageNum"].ToString());
                                    if (noteMistake.Type.id == (int)MistakeTypeAbilities.脚注)
                                    {
                                        foreach (Footnote note in CurrentDocument.Footnotes)
                                        {
                                            if (index == noteMistake.PositionStart)
                                            {
                                                range = note.Range;
                                                break;
                                            }
                                            index++;
                                        }
                                    }
                                    else if (noteMistake.Type.id == (int)MistakeTypeAbilities.尾注)
                                    {
                                        foreach (Endnote note in CurrentDocument.Endnotes)
                                        {
                                            if (index == noteMistake.PositionStart)
                                            {
                                                range = note.Range;
                                                break;
                                            }
                                            index++;
                                        }
                                    }
                                    noteMistake.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
                                    mistake = noteMistake;
                                }
                                break;
                            default:
                                break;
                        }
                        if (mistake != null)
                        {
                            // A second result with the same type id and span is not listed. Its
                            // description is appended to the first one's, joined with '、'.
                            var sameMistake = formatMistakes.Find(x => x.Type.id == item.Type.id && x.PositionStart == item.PositionStart && x.PositionEnd == item.PositionEnd);
                            if (sameMistake != null)
                            {
                                var desc = new List<string>();
                                if (!string.IsNullOrEmpty(sameMistake.Type.desc))
                                {
                                    desc.Add(sameMistake.Type.desc);
                                }
                                if (!string.IsNullOrEmpty(item.Type.desc))
                                {
                                    desc.Add(item.Type.desc);
                                }
                                if (desc.Any())
                                {
                                    sameMistake.Type.desc = string.Join("、", desc);
                                }
                            }
                            else
                            {
                                formatMistakes.Add(mistake);
                            }
                        }
                        else
                        {
                            // Results with an unknown type name, or with positions that could not
                            // be relocated, reach here and are only logged.
                            Log.Error("Format check position failed, mistake is {0}, orgin start at {1}, type is {2}.", item.Word, originStart, item.Type.id);
                            continue;
                        }
                    }
                }
                Proof.ViewModel.Initialize(formatMistakes, false, CorrectionTaskPanelSubdivides.WordFormula);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                throw ex;
            }
        }
        #endregion

        #region Analyze Methods
        /// <summary>
        /// Returns normalized text: the whole document when allText is set or nothing is selected,
        /// otherwise the selection.
        /// </summary>
        public string GetRangeChars(bool allText = false)
        {
            // 是否指定了部分文章
            string article = string.Empty;
            if (allText)
            {
                article = GetRangeText(currentDocument.Content);
            }
            else
            {
                article = CurrentDocument.ActiveWindow.Selection.Start == CurrentDocument.ActiveWindow.Selection.End ? GetRangeText(currentDocument.Content) : GetRangeText(CurrentDocument.ActiveWindow.Selection.Range);
            }
            return HostHelper.ReplaceSpecialChars(article, true);
        }

        /// <summary>
        /// 初始化校对词典
        /// </summary>
        private void InitCorrectionDictionary()
        {
            string fileHash = EncryptUtil.Sha128(currentDocument.FullName);
            string tempFormulaPath = Path.Combine(App.AppPath, "Word\\Formula", fileHash);
            if (Directory.Exists(tempFormulaPath))
            {
                string[] fs = Directory.GetFiles(tempFormulaPath);
                foreach (var item in fs)
                {
                    File.Delete(item);
                }
            }
            else
            {
                Directory.CreateDirectory(tempFormulaPath);
            }
        }


        #endregion

        #region Helper Methods

        /// <summary>
        /// Throws TaskCanceledException once cancellation has been requested. Callers rely on the
        /// throw, since the return value is always true.
        /// </summary>
        private bool IsTaskCancled(CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
            {
                throw new TaskCanceledException("Correction Task Cancled.");
            }
            return true;
        }

        /// <summary>
        /// string.Format halves doubled braces, and the result is wrapped in one more pair.
        /// "{{Footnote|{0}&amp;&amp;{1}}}" with a and b gives "{Footnote|a&amp;&amp;b}", which is
        /// returned as "{{Footnote|a&amp;&amp;b}}".
        /// </summary>
        private string GeneratePlaceHolder(string placeholder, params object[] strings)
        {
            return "{" + string.Format(placeholder, strings) + "}";
        }

        /// <summary>
        /// Clamps index to max: (120, 100) gives 100, and (80, 100) gives 80.
        /// </summary>
        private int setArticleEnd(int index, int max)
        {
            return index >= max ? max : index;
        }

        /// <summary>
        /// Builds the format text for one range on the current page. A heading, meaning an outline
        /// level other than body text, becomes {{Chapter|list string,level,upload text,adjusted
        /// page}} when the upload text has valid characters. A list paragraph in body text becomes
        /// {{NoCollision|list string}} followed by its trimmed text, added once. Other text is
        /// returned trimmed of Word's control marks.
        /// </summary>
        private string DeployNormalText(Range articleRange, string uploadPart)
        {
            string footnote_placeholder = string.Empty;
            char[] viewCtrls = new char[] { '\u0007', '\r', '\u000B', '\u000C' };
            string text = GetRangeText(articleRange).Trim(viewCtrls);

            // 标题/正文页部分判断
            WdOutlineLevel outlineLevel = articleRange.ParagraphFormat.OutlineLevel;
            // The loop stops after the first list paragraph whose ListString is not null.
            ListParagraphs paragraphs = articleRange.ListParagraphs;
            if (paragraphs.Count > 0)
            {
                foreach (Paragraph paragraph in paragraphs)
                {
                    var element = paragraph.Range.ListFormat.ListString;
                    if (outlineLevel != WdOutlineLevel.wdOutlineLevelBodyText && Converter.EnumToInt(outlineLevel) != 9999999)
                    {
                        int level = Converter.EnumToInt(outlineLevel);
                        var pageMatch = articleRange.get_Information(WdInformation.wdActiveEndAdjustedPageNumber);
                        if (HostHelper.HasValidCharacters(uploadPart))
                        {
                            footnote_placeholder += GeneratePlaceHolder("{{Chapter|{0},{1},{2},{3}}}", new object[] { element, level, uploadPart, pageMatch });
                        }
                    }
                    else
                    {
                        string nothingChapterStr = GeneratePlaceHolder("{{NoCollision|{0}}}", element);
                        if (!footnote_placeholder.Contains(nothingChapterStr))
                        {
                            footnote_placeholder += nothingChapterStr + text;
                        }
                    }
                    if (element != null)
                    {
                        break;
                    }
                }
            }
            else if (outlineLevel != WdOutlineLevel.wdOutlineLevelBodyText && Converter.EnumToInt(outlineLevel) != 9999999)
            {
                // A heading outside any list gets an empty list string. Without valid upload
                // characters, its plain text is used.
                int level = Converter.EnumToInt(outlineLevel);
                var pageMatch = articleRange.get_Information(WdInformation.wdActiveEndAdjustedPageNumber);
                if (HostHelper.HasValidCharacters(uploadPart))
                {
                    footnote_placeholder += GeneratePlaceHolder("{{Chapter|{0},{1},{2},{3}}}", new object[] { "", level, uploadPart, pageMatch });
                }
                else
                {
                    footnote_placeholder += text;
                }
            }
            else
            {
                footnote_placeholder += text;
            }
            return footnote_placeholder;
        }

        /// <summary>
        /// Closes the page before range and opens the page range is on, as format text. The output
        /// holds the notes whose page lies before the new page, a footer with lastRange's adjusted
        /// page number, {{/Page}}, and a page head from DeployPageHead, followed by the range's own
        /// text. Footnotes and page-foot endnotes emitted here are removed from their lists, so
        /// later calls do not write them again. pagenumber is updated by ref to the page of range,
        /// which moves the caller's current page forward.
        /// </summary>
        private string DeployPagePlaceholder(List<WordNoteAssembly> footnotes, List<WordNoteAssembly> endnotes
            , WordNoteLocations location, Range range, Range lastRange
            , ref int pagenumber, string uploadPart, bool hasLineFormatter = false)
        {
            // 如果全局变量和实际所在变量不一致
            pagenumber = GetIndexPageNumber(range);
            // Page of the document end, used to recognize the last page.
            int globePageIndex = GetIndexPageNumber(CurrentDocument.Content);
            string result = string.Empty;
            // 脚注
            WordNoteAssembly lastNote = null;
            string tempFootnote = string.Empty;
            if (footnotes.Count > 0)
            {
                int i = 0;
                foreach (var note in footnotes)
                {
                    // Footnotes are taken from the start of the list while their page is before
                    // the new page, and the first note not before it ends the scan. For an Excel
                    // host, the reference's page is used instead of the note text's page.
                    int noteIndex = Host == AddinHost.Excel ? GetIndexPageNumber(note.ArticleRange) : GetIndexPageNumber(note.NoteRange);
                    if (noteIndex < pagenumber)
                    {
                        tempFootnote += GeneratePlaceHolder("{{Footnote|{0}&&{1}}}", new object[] { note.Article, note.Note }) + "\n";
                        lastNote = note;
                        i++;
                    }
                    else
                    {
                        break;
                    }
                }
                footnotes.RemoveRange(0, i);
            }
            if (!string.IsNullOrEmpty(tempFootnote))
            {
                result += GeneratePlaceHolder("{{Footnotes}}");
                result += tempFootnote;
                result += GeneratePlaceHolder("{{/Footnotes}}");
            }
            // 尾注
            string tempEndnote = string.Empty;
            if (endnotes.Count > 0)
            {
                // Endnotes placed at the page foot are taken the same way. When one lies on a
                // different page from the previous note, the endnotes gathered so far are closed,
                // followed by a footer, {{/Page}} and a page head.
                if (location == WordNoteLocations.PageFooter)
                {
                    int i = 0;
                    foreach (var note in endnotes)
                    {
                        var noteIndex = GetIndexPageNumber(note.NoteRange);
                        if (noteIndex < pagenumber)
                        {
                            tempEndnote += GeneratePlaceHolder("{{Endnote|{0}&&{1}}}", new object[] { note.Article, note.Note }) + "\n";
                            if (lastNote != null)
                            {
                                var lastNoteIndex = GetIndexPageNumber(lastNote.NoteRange);
                                if (noteIndex != lastNoteIndex)
                                {
                                    result += GeneratePlaceHolder("{{Endnotes}}") + tempEndnote + GeneratePlaceHolder("{{/Endnotes}}");
                                    tempEndnote = string.Empty;
                                    result += GeneratePlaceHolder("{{Footer|{0}}}", new object[] { note.NoteRange.get_Information(WdInformation.wdActiveEndAdjustedPageNumber) });
                                    result += GeneratePlaceHolder("{{/Page}}");
                                    result += DeployPageHead(note.NoteRange);
                                }
                            }
                            lastNote = note;
                            i++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    endnotes.RemoveRange(0, i);
                }
                else
                {
                    // Endnotes placed at the document end are all written at once, and only when
                    // the new page is the last page. They stay in the list.
                    if (pagenumber == GetIndexPageNumber(CurrentDocument.Content))
                    {
                        foreach (var note in endnotes)
                        {
                            tempEndnote += GeneratePlaceHolder("{{Endnote|{0}&&{1}}}", new object[] { note.Article, note.Note }) + "\n";
                        }
                    }

                }
            }
            if (!string.IsNullOrEmpty(tempEndnote))
            {
                result += GeneratePlaceHolder("{{Endnotes}}");
                result += tempEndnote;
                result += GeneratePlaceHolder("{{/Endnotes}}");
            }
            // 页脚
            result += GeneratePlaceHolder("{{Footer|{0}}}", new object[] { GetPageNumber(lastRange) });
            result += GeneratePlaceHolder("{{/Page}}");
            // 页眉
            string tempHeader = DeployPageHead(range);
            if (!string.IsNullOrEmpty(tempHeader))
            {
                result += tempHeader;
            }
            // The text of range follows the page head. Its trimmed text is found after cell marks
            // are removed, the range start moves to it, and unless hasLineFormatter is set the
            // text is rewritten by DeployNormalText. On pages before the last it is appended; on
            // the last page it is put in front of the page-closing text.
            if (!string.IsNullOrEmpty(range.Text))
            {
                string lastArticlePart = GetRangeText(range).Trim(articleSpecialChars);
                var wordIndex = GetRangeText(range).Replace("\u0007", "").LastIndexOf(lastArticlePart);
                range.SetRange(range.Start + wordIndex, range.End);
                if (!hasLineFormatter)
                {
                    lastArticlePart = DeployNormalText(range, uploadPart);
                }
                if (pagenumber < globePageIndex)
                {
                    result += lastArticlePart;
                }
                else if (pagenumber == globePageIndex)
                {
                    result = lastArticlePart + result;
                }
            }
            return result;
        }
        /// <summary>
        /// 生成新页的页头占位符，奇数页且启用奇偶页不同时追加页眉
        /// </summary>
        /// <param name="range">用于索引的文章范围</param>
        /// <returns></returns>
        private string DeployPageHead(Range range)
        {
            // With a section starting on page 1, a range on page 3 gets the header, and ranges on
            // pages 1 and 2 do not. Only a Word host adds the header, using the primary header's
            // text trimmed of control marks.
            string placeholder = GeneratePlaceHolder("{{Page}}");
            int sectionIndex = GetIndexSectionNumber(range);
            Section section = currentDocument.Sections[sectionIndex];
            int strpage = GetPageNumber(range);
            int sectionpage = GetPageNumber(CurrentDocument.Range(section.Range.Start, section.Range.Start + 1));
            if (strpage != sectionpage && strpage % 2 == 1 && section.PageSetup.OddAndEvenPagesHeaderFooter == ((int)MsoTriState.msoTrue) && Host == AddinHost.Word)
            {
                HeaderFooter header = section.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary];
                string headTxt = GetRangeText(header.Range);
                placeholder += GeneratePlaceHolder("{{Header|{0}}}", new object[] { headTxt.Trim(articleSpecialChars) });
            }
            return placeholder;
        }

        private WordNoteAssembly GetNote(Range noteRange, Range reference, WdNoteNumberStyle numberingStyle, int index, NoteTypes noteType, int startingNumber)
        {
            Log.Information("GetNote 1");
            WordNoteAssembly note = new WordNoteAssembly(noteType);
            var lstart = reference.Start - 1 > 0 ? reference.Start - 1 : 0;
            var lend = reference.End + 1 < CurrentDocument.Content.End ? reference.End + 1 : CurrentDocument.Content.End;
            Log.Information("GetNote 2");
            var oRange = CurrentDocument.Range(lstart, lend);
            if (oRange.Font.Superscript == (int)MsoTriState.msoTrue)
            {
                Log.Information("GetNote 3");
                note.ArticleRange = oRange;
            }
            else
            {
                Log.Information("GetNote 4");
                note.ArticleRange = reference;
            }
            int temp = 1;
            if (startingNumber == 0)
            {
                Log.Information("GetNote 5");
                temp = index;
            }
            else
            {
                Log.Information("GetNote 6");
                temp = startingNumber;
            }
            note.Article = GetRangeText(note.ArticleRange).Replace("\u0002", temp.ToString());
            Log.Information("GetNote 7");
            // The note text range is widened back by 2 characters, and if that span contains '\r'
            // it starts just after the first one. A note at 500 to 520 becomes 498 to 520; with
            // '\r' at offset 1, it starts at 500.
            int sufL = 2;
            var nStart = noteRange.Start - sufL >= 0 ? noteRange.Start - sufL : 0;
            var nEnd = noteRange.End;
            noteRange.SetRange(nStart, nEnd);
            // An empty range is collapsed to its end.
            if (noteRange.Start == noteRange.End)
            {
                noteRange.SetRange(nEnd, nEnd);
                note.NoteRange = noteRange;
                note.Note = GetRangeText(note.NoteRange);
            }
            else
            {
                Log.Information("GetNote 8");
                if (GetRangeText(noteRange).Contains("\r"))
                {
                    nStart = noteRange.Start + GetRangeText(noteRange).IndexOf('\r') + 1;
                }
                else if (Host == AddinHost.Excel && noteRange.Start == 0)
                {
                    nStart += 2;
                }
                Log.Information("GetNote 9");
                noteRange.SetRange(nStart, nEnd);

                Log.Information("GetNote 10");
                note.NoteRange = noteRange;
                note.Note = GetRangeText(note.NoteRange);
                Log.Information("GetNote 11");
            }
            return note;
        }

        /// <summary>
        /// Returns the page number of the range's active end counted from the document start,
        /// ignoring a set starting page number. Returns -1 when Word fails to answer, with the
        /// error logged.
        /// </summary>
        public static int GetIndexPageNumber(Range range)
        {
            int result = -1;
            try
            {
                object pageNumber = range.get_Information(WdInformation.wdActiveEndPageNumber);
                string resultNumber = pageNumber.ToString();
                result = int.Parse(resultNumber);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the page number as displayed, honouring a set starting page number, or -1 on
        /// failure.
        /// </summary>
        public static int GetPageNumber(Range range)
        {
            int result = -1;
            try
            {
                result = int.Parse(range.get_Information(WdInformation.wdActiveEndAdjustedPageNumber).ToString());
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Returns the section number of the range's active end, or -1 on failure. DeployPageHead
        /// uses it as an index into Sections.
        /// </summary>
        private int GetIndexSectionNumber(Range range)
        {
            int result = -1;
            try
            {
                result = int.Parse(range.get_Information(WdInformation.wdActiveEndSectionNumber).ToString());
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Splits a range into consecutive pieces that each lie on one page. The page of the first
        /// character is compared with the page at the range end. When they differ, the range is
        /// halved at the rounded-up midpoint, both halves are split again, and the last left piece
        /// is joined with the first right piece if they share a page. Ranges of one character or
        /// less, and ranges whose first character and end share a page, come back whole.
        /// </summary>
        private Range[] BinaryTreeSplitPage(Range fullRange, int depth = 0)
        {
            List<Range> ranges = new List<Range>();
            if (Math.Abs(fullRange.Start - fullRange.End) > 1)
            {
                int split = (int)Math.Ceiling((fullRange.Start + fullRange.End) / 2.0);
                binaryStartRange.SetRange(fullRange.Start, fullRange.Start + 1);
                binaryEndRange.SetRange(split, fullRange.End);
                int start = GetIndexPageNumber(binaryStartRange);
                int end = GetIndexPageNumber(binaryEndRange);
                if (start != end)
                {
                    binaryStartRange.SetRange(fullRange.Start, split);
                    depth++;
                    Range[] startRanges = BinaryTreeSplitPage(binaryStartRange, depth);
                    Range[] endRanges = BinaryTreeSplitPage(binaryEndRange, depth);
                    start = GetIndexPageNumber(startRanges.Last());
                    end = GetIndexPageNumber(endRanges.First());
                    if (start == end)
                    {
                        startRanges.Last().SetRange(startRanges.Last().Start, endRanges.First().End);
                        ranges.AddRange(startRanges);
                        if (endRanges.Skip(1)?.Count() > 0)
                        {
                            ranges.AddRange(endRanges.Skip(1));
                        }
                    }
                    else
                    {
                        ranges.AddRange(startRanges);
                        ranges.AddRange(endRanges);
                    }
                }
                else
                {
                    ranges.Add(fullRange);
                }
            }
            else
            {
                ranges.Add(fullRange);
            }
            return ranges.ToArray();
        }

        private Range[] BinaryTreeSplitPage(List<CorrectionCharacter> correctionCharacters, int depth = 0)
        {
            List<Range> ranges = new List<Range>();
            int correctionCharactersStart = correctionCharacters.First().Position;
            int correctionCharactersEnd = correctionCharacters.Last().Position;
            Range full = currentDocument.Range(correctionCharactersStart, correctionCharactersEnd + 1);
            if (correctionCharacters.Count > 1)
            {
                // 如果存在字符则进行范围判断
                int split = (int)Math.Floor(correctionCharacters.Count / 2.0);
                int index = correctionCharacters[split].Position;
                Range start = currentDocument.Range(correctionCharactersStart, correctionCharactersStart + 1);
                Range end = currentDocument.Range(index, correctionCharactersEnd + 1);
                int startIndex = GetIndexPageNumber(start);
                int endIndex = GetIndexPageNumber(end);
                if (startIndex != endIndex)
                {
                    start.SetRange(correctionCharactersStart, index);
                    depth++;
                    Range[] startRanges = BinaryTreeSplitPage(correctionCharacters.Take(split).ToList(), depth);
                    Range[] endRanges = BinaryTreeSplitPage(correctionCharacters.Skip(split).ToList(), depth);
                    startIndex = GetIndexPageNumber(startRanges.Last());
                    endIndex = GetIndexPageNumber(endRanges.First());
                    if (!(startIndex < endIndex))
                    {
                        startRanges.Last().SetRange(startRanges.Last().Start, endRanges.First().End);
                        ranges.AddRange(startRanges);
                        if (endRanges.Skip(1)?.Count() > 0)
                        {
                            ranges.AddRange(endRanges.Skip(1));
                        }
                    }
                    else
                    {
                        ranges.AddRange(startRanges);
                        ranges.AddRange(endRanges);
                    }
                }
                else
                {
                    ranges.Add(full);
                }
            }
            else
            {
                ranges.Add(full);
            }
            return ranges.ToArray();
        }

        /// <summary>
        /// Treats an object as a formula when the characters just before and after it are empty or
        /// only control marks, so that it stands alone on its line. A Word OMath with empty text is
        /// not a formula. With 'x' right before the object, the answer is false. At Start 0 or 1,
        /// the first document character is checked instead of a preceding one.
        /// </summary>
        private bool IsFormula(FormulaImageCorrectionSources imageCorrectionType, Range range)
        {
            bool result = false;
            char[] controlChars = new[]
            {
                '\r',
                '\u0007',
                '\n', '\u000B',
                '\u000C'
            };
            #region 公式判断规则
            string tempRange = GetRangeText(range);
            // 前后指针
            Range lastRange = range.Start > 1 ? currentDocument.Range(range.Start - 1, range.Start) : currentDocument.Range(0, 1);
            Range nextRange = range.End + 1 < currentDocument.Content.End ? currentDocument.Range(range.End, range.End + 1) : currentDocument.Range(range.End, currentDocument.Content.End);
            if (lastRange != null && nextRange != null)
            {
                // 字符串
                string lastRangeTx = GetRangeText(lastRange);
                string nextRangeTx = GetRangeText(nextRange);
                if ((string.IsNullOrEmpty(lastRangeTx) || string.IsNullOrEmpty(lastRangeTx.Trim(controlChars)))
                    && (string.IsNullOrEmpty(nextRangeTx) || string.IsNullOrEmpty(nextRangeTx.Trim(controlChars))))
                {
                    result = true;
                    if (imageCorrectionType == FormulaImageCorrectionSources.Word && string.IsNullOrEmpty(tempRange))
                    {
                        return false;
                    }
                }
            }
            #endregion
            return result;
        }

        private bool IsPhonetic(Field field, out string codeText, out string text, out string phonetic)
        {
            bool result = false;
            codeText = field.Code.Text;
            text = string.Empty;
            phonetic = string.Empty;
            if (string.IsNullOrEmpty(text) && string.IsNullOrEmpty(phonetic))
            {
                Regex regex = new Regex("EQ .*?\\\\o(?:\\s?\\\\a[drl]{1})?\\((?:.*)?\\((.*)\\),(.*)\\)");
                MatchCollection mc = regex.Matches(codeText);
                if (mc.Count > 0)
                {
                    foreach (Match m in mc)
                    {
                        Console.Write(m);
                        text = m.Groups[2].Value;
                        phonetic = m.Groups[1].Value;
                    }
                    result = true;
                }
                else
                {
                    Log.Warning("Pattern: {0} do not match any result in string: {1}.", "EQ .*?\\\\o(?:\\s?\\\\a[drl]{1})?\\((?:.*)?\\((.*)\\),(.*)\\)", codeText);
                }
            }
            return result;
        }

        private int[] searchPhonetic(string fileCodes, string text, string phonetic, int startAt)
        {
            int[] results = new int[0];
            if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(phonetic))
            {
                string searchPattern = "\\n\\s?EQ .*?\\\\o(?:\\s?\\\\a[drl]{1})?\\((?:.*)?\\(\\1\\),\\2\\)\\u0015".Replace("\\1", phonetic).Replace("\\2", text);
                Regex regex = new Regex(searchPattern);
                Match m = regex.Match(fileCodes);
                if (m.Success)
                {
                    string found = m.Value;
                    results = new int[2];
                    results[0] = fileCodes.IndexOf(found, startAt);
                    results[1] = results[0] + found.Length;
                }
            }
            return results;
        }

        private string GetInvisibleCharacters(ref int articleIndex, string articlePart, int end, StringBuilder stringBuilder, List<CorrectionCharacter> characters, bool isFirst = true)
        {
            int temp = articleIndex;
            #region 处理可能出现的不可视块
            // 如果不是段落开始，清理正文中的不可视字符
            if (!isFirst)
            {
                articlePart = HostHelper.RemoveInvisibleCharas(articlePart);
            }
            // The number of characters sought is capped at end minus articleIndex.
            int length = articlePart.Length + articleIndex < end ? articlePart.Length : end - articleIndex;
            Range range = null;
            string rangeText;
            if (string.IsNullOrEmpty(articlePart))
            {
                string[] enlargeControlChars = new string[] { "\r", "\r\u0007", "\u000B", "\u000C" };
                rangeText = string.Empty;
                while (range == null || range.Text == null || !enlargeControlChars.Contains(rangeText))
                {
                    if (!string.IsNullOrEmpty(rangeText))
                    {
                        stringBuilder.Append(rangeText);
                        temp++;
                    }
                    if (temp >= end)
                    {
                        Log.Error("Correction dictionary over length：{0}", stringBuilder.ToString());
                        throw new ArgumentOutOfRangeException(string.Format("Not pair character: \\r \\f \\v \\r\\a, position {0}", articleIndex));
                    }
                    range = CurrentDocument.Range(temp, temp + 1);
                    rangeText = GetRangeText(range);
                    switch (rangeText)
                    {
                        case "\u000B":
                            // 垂直制表符
                            rangeText = "\n";
                            break;
                        case "\u000C":
                            // 分页符
                            rangeText = "\n";
                            break;
                        case "\u001E":
                            // 小横线
                            rangeText = "-";
                            break;
                    }
                    characters.Add(new CorrectionCharacter(rangeText.First(), enlargeControlChars.Contains(rangeText), range.Start));
                }
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    string enterChar = articlePart[i].ToString();
                    rangeText = string.Empty;
                    while (range == null || range.Text == null || !rangeText.Contains(enterChar))
                    {
                        if (temp >= end)
                        {
                            Log.Error("Correction dictionary over length：{0}", stringBuilder.ToString());
                            throw new ArgumentOutOfRangeException(string.Format("Not pair character: {0}, position {1}", enterChar, articleIndex));
                        }
                        range = CurrentDocument.Range(temp, temp + 1);
                        rangeText = GetRangeText(range);
                        switch (rangeText)
                        {
                            case "\u000B":
                                // 垂直制表符
                                rangeText = "\n";
                                break;
                            case "\u000C":
                                // 分页符
                                rangeText = "\n";
                                break;
                            case "\u001E":
                                // 小横线
                                rangeText = "-";
                                break;
                        }
                        stringBuilder.Append(rangeText);
                        temp++;
                        characters.Add(new CorrectionCharacter(rangeText.First(), rangeText.Contains(enterChar), range.Start));
                    }
                }
            }
            #endregion
            // The caller's position moves to just after the last character consumed.
            articleIndex = temp;
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Same walk as GetInvisibleCharacters, but one Range is moved with SetRange for each
        /// character instead of a new Range being created per read.
        /// </summary>
        private string GetInvisibleCharactersNew(ref int articleIndex, string articlePart, int end, StringBuilder stringBuilder, List<CorrectionCharacter> characters, bool isFirst = true)
        {
            int temp = articleIndex;
            #region 处理可能出现的不可视块
            // 如果不是段落开始，清理正文中的不可视字符
            if (!isFirst)
            {
                articlePart = HostHelper.RemoveInvisibleCharas(articlePart);
            }
            int length = articlePart.Length + articleIndex < end ? articlePart.Length : end - articleIndex;
            Range range = CurrentDocument.Range(temp, temp + 1);
            string rangeText;
            if (string.IsNullOrEmpty(articlePart))
            {
                string[] enlargeControlChars = new string[] { "\r", "\r\u0007", "\u000B", "\u000C" };
                rangeText = string.Empty;
                while (range == null || range.Text == null || !enlargeControlChars.Contains(rangeText))
                {
                    if (!string.IsNullOrEmpty(rangeText))
                    {
                        stringBuilder.Append(rangeText);
                        temp++;
                    }
                    range.SetRange(temp, temp + 1);
                    rangeText = GetRangeText(range);
                    switch (rangeText)
                    {
                        case "\u000B":
                            // 垂直制表符
                            rangeText = "\n";
                            break;
                        case "\u000C":
                            // 分页符
                            rangeText = "\n";
                            break;
                        case "\u001E":
                            // 小横线
                            rangeText = "-";
                            break;
                    }
                    characters.Add(new CorrectionCharacter(rangeText.First(), enlargeControlChars.Contains(rangeText), range.Start));
                }
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    string enterChar = articlePart[i].ToString();
                    rangeText = string.Empty;
                    while (range == null || range.Text == null || !rangeText.Contains(enterChar))
                    {
                        if (temp >= end)
                        {
                            Log.Error("Correction dictionary over length：{0}", stringBuilder.ToString());
                            throw new ArgumentOutOfRangeException(string.Format("Not pair character: {0}, position {1}", enterChar, articleIndex));
                        }
                        range.SetRange(temp, temp + 1);
                        rangeText = GetRangeText(range);
                        switch (rangeText)
                        {
                            case "\u000B":
                                // 垂直制表符
                                rangeText = "\n";
                                break;
                            case "\u000C":
                                // 分页符
                                rangeText = "\n";
                                break;
                            case "\u001E":
                                // 小横线
                                rangeText = "-";
                                break;
                        }
                        stringBuilder.Append(rangeText);
                        temp++;
                        characters.Add(new CorrectionCharacter(rangeText.First(), rangeText.Contains(enterChar), range.Start));
                    }
                }
            }
            #endregion
            articleIndex = temp;
            return stringBuilder.ToString();
        }

        // 获取能力参数
        public static string GetAbility(List<MistakeTypeModel> mistakeTypes)
        {
            // Collects the first ability id of each chosen item. Items count when checked inside
            // categories that are not unchecked, where an IsChecked of null counts. For each
            // subclass, its first checked list item is used, or, when it has no list, the subclass
            // itself if checked. A mode id is appended when App.Expectation is Minute or Overall.
            // Ids 3 and 7 with no mode give "3,7".
            List<int> abilities = new List<int>();
            foreach (var mistakeType in mistakeTypes)
            {
                if (mistakeType.IsChecked != false)
                {
                    foreach (var item in mistakeType.list)
                    {
                        if (item.IsChecked == true && item.ability_ids != null)
                        {
                            abilities.Add(item.ability_ids[0]);
                        }
                    }
                    if (mistakeType.subclass != null && mistakeType.subclass.Count > 0)
                    {
                        foreach (var item in mistakeType.subclass)
                        {
                            if (item.list != null && item.list.Any())
                            {
                                var model = item.list.Find(x => x.IsChecked == true);
                                if (model != null && model.ability_ids != null && model.ability_ids.Any())
                                {
                                    abilities.Add(model.ability_ids[0]);
                                }
                            }
                            else
                            {
                                if (item.IsChecked == true && item.ability_ids != null && item.ability_ids.Any())
                                {
                                    abilities.Add(item.ability_ids[0]);
                                }
                            }
                        }
                    }
                }
            }
            string abilitiesToString = string.Empty;
            switch (App.Expectation)
            {
                case HighAccuracyOrFullItem.Minute:
                    abilities.Add(Converter.EnumToInt(MistakeTypeAbilities.高速模式));
                    break;
                case HighAccuracyOrFullItem.Overall:
                    abilities.Add(Converter.EnumToInt(MistakeTypeAbilities.精准模式));
                    break;
                default:
                    break;
            }
            abilitiesToString = string.Join(",", abilities);
            return abilitiesToString;
        }

        /// <summary>
        /// Gives the same result for a CorrectionTypeModel, whose GetAbilities fills the list. The
        /// mode id is appended the same way.
        /// </summary>
        public static string GetAbility(CorrectionTypeModel mistakeTypes)
        {
            List<string> abilities = new List<string>();
            mistakeTypes.GetAbilities(abilities);
            string abilitiesToString = string.Empty;
            switch (App.Expectation)
            {
                case HighAccuracyOrFullItem.Minute:
                    abilities.Add(Converter.EnumToIntString(MistakeTypeAbilities.高速模式));
                    break;
                case HighAccuracyOrFullItem.Overall:
                    abilities.Add(Converter.EnumToIntString(MistakeTypeAbilities.精准模式));
                    break;
                default:
                    break;
            }
            abilitiesToString = string.Join(",", abilities);
            return abilitiesToString;
        }
        #endregion
    }
}
