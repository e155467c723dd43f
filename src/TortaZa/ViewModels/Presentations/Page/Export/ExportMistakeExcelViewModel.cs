/*
 * Runs an export dialog that turns the active document's mistakes into an Excel file. The
 * constructor starts a background run that collects the mistakes and converts each one into an
 * export item. It then asks a service to build the workbook and downloads the returned file to
 * FullPath. Meanwhile a simulated ticker and the download loop share ProgressValue, and
 * progressLock keeps them in order. Visibility properties switch the bound view between the
 * progress, success and failure states. Both the close command and the empty-list path go through
 * Host, so Host has to be assigned before either one runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.IO;
using Quadalor_Common.Common;
using Quadalor_Common.Core;
using Quadalor_Common.Models;
using Quadalor_Common.Models.Corrections;
using Quadalor_Common.Models.Corrections.CorrectionMistakes.ExportExcelEntities;
using Quadalor_Common.Models.Corrections.CorrectionMistakes.MistakeTypes;
using Quadalor_Common.Util;
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.Model.HostApplications;
using TortaZa.Views.Presentations.Page.Export;
using TortaZa.ViewModels.Presentations.Page.TaskPanel;
using System.Windows;
using Serilog;
using Microsoft.Win32;

namespace TortaZa.ViewModels.Presentations.Page.Export
{
    /// <summary>
    /// View model for a dialog that shows progress and the result of exporting the mistake list to
    /// Excel.
    /// </summary>
    public class ExportMistakeExcelViewModel : NotifyBase
    {
        /// <summary>
        /// DoClose sets this window's DialogResult and closes it; the empty-list path also uses its
        /// Dispatcher to run DoClose on the window's thread.
        /// </summary>
        public BaseWindow Host
        {
            get => host;
            set => host = value;
        }

        public ExportMistakeExcelView Control
        {
            get => control;
            set => control = value;
        }

        /// <summary>
        /// The downloaded workbook is written to this path with FileMode.Create, which replaces any
        /// existing file. Only its file name part is sent to the service.
        /// </summary>
        public string FullPath
        {
            get => path;
            set => path = value;
        }

        public string Message
        {
            get => message;
            set
            {
                message = value;
                NotifyPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Each Visibility setter raises a change notification on every assignment, even when the
        /// value is the same; ProgressValue's setter does not.
        /// </summary>
        public Visibility SuccessImgVisible
        {
            get => successImgVisible;
            set
            {
                successImgVisible = value;
                NotifyPropertyChanged("SuccessImgVisible");
            }
        }

        public Visibility FailedImgVisible
        {
            get => failedImgVisible;
            set
            {
                failedImgVisible = value;
                NotifyPropertyChanged("FailedImgVisible");
            }
        }

        public Visibility ExportingImgVisible
        {
            get => exportingImgVisible;
            set
            {
                exportingImgVisible = value;
                NotifyPropertyChanged("ExportingImgVisible");
            }
        }

        public Visibility MsgVisible
        {
            get => msgVisible;
            set
            {
                msgVisible = value;
                NotifyPropertyChanged("MsgVisible");
            }
        }

        public Visibility ProgressVisible
        {
            get => progressVisible;
            set
            {
                progressVisible = value;
                NotifyPropertyChanged("ProgressVisible");
            }
        }

        public Visibility BtnVisible
        {
            get => btnVisible;
            set
            {
                btnVisible = value;
                NotifyPropertyChanged("BtnVisible");
            }
        }

        /// <summary>
        /// Takes values from 0 to 100. A notification is raised only when the value actually
        /// changes, so repeated writes of the same value during the download cause no view updates.
        /// </summary>
        public double ProgressValue
        {
            get => progressValue;
            set
            {
                if (value != progressValue)
                {
                    progressValue = value;
                    NotifyPropertyChanged("ProgressValue");
                }
            }
        }

        /// <summary>
        /// Bound to the dialog's close button and runs DoClose.
        /// </summary>
        public CommandBase CloseCommand { get; set; }

        private BaseWindow host = default;
        private ExportMistakeExcelView control = default;
        private string path = default;
        private string message = default;
        private double progressValue = 0;
        private Visibility successImgVisible = default;
        private Visibility failedImgVisible = default;
        private Visibility exportingImgVisible = default;
        private Visibility msgVisible = default;
        private Visibility progressVisible = default;
        private Visibility btnVisible = default;
        /// <summary>
        /// Guards only the ticker's check-and-increment and the main path's jump to 80. The
        /// download loop writes ProgressValue without it, because the ticker has stopped by then.
        /// </summary>
        private readonly object progressLock = new object();
        /// <summary>
        /// Starts in the exporting state: the busy image and progress bar are visible, and the
        /// result image, message and button are collapsed.
        /// </summary>
        public ExportMistakeExcelViewModel(string fullPath)
        {
            path = fullPath;
            ExportingImgVisible = Visibility.Visible;
            ProgressVisible = Visibility.Visible;
            FailedImgVisible = Visibility.Collapsed;
            SuccessImgVisible = Visibility.Collapsed;
            MsgVisible = Visibility.Collapsed;
            BtnVisible = Visibility.Collapsed;
            CloseCommand = new CommandBase
            {
                CommandAction = DoClose
            };
            // Report generation starts on a thread-pool thread and is not awaited, so the
            // constructor returns at once and the property-change notifications below are raised
            // from a background thread. An exception in it ends the dialog on the failure view.
            Task.Run(() =>
            {
                return GenerateReportAsync();
            }).ContinueWith(task =>
            {
                Log.Error(task.Exception, "生成勘误表失败");
                ShowFailure("生成勘误表失败");
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Runs from start to end without yielding: it blocks on the service result and uses
        /// blocking reads for the download. It ends on one of three outcomes: closing, success or
        /// failure.
        /// </summary>
        public async Task GenerateReportAsync()
        {
            // Each null-conditional step turns a missing document, proof or view model into a null
            // list, which takes the empty branch below.
            var docAssembly =
            Globals.ThisAddIn.GetActiveDocumentAssembly();
            var proofTaskViewModel = docAssembly?.Proof
                ?.ViewModel;
            var mistakeList = proofTaskViewModel?.GetMistakeList();
            if (mistakeList == null || !mistakeList.Any())
            {
                // With nothing to export, the method shows a box and then closes the dialog.
                QuadalorMessageBox.ShowMessageBox("暂无错误", true, true, "提示", 360, 210);
                Host.Dispatcher.Invoke(DoClose);
                return;
            }

            var length = mistakeList.Count;
            // Sets the ticker's delay per step from the mistake count using integer division. For
            // example, 300 mistakes give 600 / 3 = 200 ms, so the ticker needs about 16 s to reach
            // 80. A single mistake gives 0 ms.
            var msDelay = length * 2 / 3; 
            Task.Run(() =>
            {
                // This simulated ticker owns only the 0–80 range. The download loop drives 80–100,
                // so the ticker must stop at 80. The step and the main path's 80 take the same
                // lock, so no step lands after 80 has been set.
                while (ProgressValue < 80)
                {
                    Task.Delay(msDelay).Wait();
                    lock (progressLock)
                    {
                        if (ProgressValue < 80)
                        {
                            ProgressValue += 1;
                        }
                    }
                }
            });
            // Items are built in the order of mistakeList, one for each mistake.
            var itemList =
                new List<ExportMistakeItem>();

            foreach (var mistake in mistakeList)
            {
                itemList.Add(CreateItem(mistake));
            }

            var fileName = Path.GetFileName(path);

            // Blocks until the service answers. An exception here faults the task, and the
            // constructor's continuation then shows the failure view.
            var responseOrigin = Service.GenerateMistakeListExcel(itemList.ToArray(), fileName).Result;
            ExcelResult response = null;
            // CheckResponse fills response through the ref parameter. If it leaves response null,
            // the else branch runs and logs an empty reason through the null-conditional.
            Service.CheckResponse(responseOrigin, ref response);
            lock (progressLock)
            {
                ProgressValue = 80;
            }
            // Only a non-null response with code 200 counts as success; any other code goes to the
            // generation failure.
            if (response != null && response.code == 200)
            {
                var url = response.data.file;
                {
                    try
                    {
                        // Sets the process-wide ServicePointManager protocol to TLS 1.2 before the
                        // request is created.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        HttpWebRequest request =(HttpWebRequest)HttpWebRequest.Create(url);
                        // The response and both streams are released when the block is left, on
                        // an error too.
                        using HttpWebResponse webResponse =(HttpWebResponse)request.GetResponse();
                        long totalBytes = webResponse.ContentLength;
                        using Stream responseStream = webResponse.GetResponseStream();
                        using Stream fileStream = new FileStream(path, FileMode.Create);
                        long totalDownloadedByte = 0;
                        byte[] buffer = new byte[1024];
                        // Reads in chunks of up to 1024 bytes. The loop ends when Read returns 0
                        // at the end of the stream.
                        int readSize = responseStream.Read(buffer, 0, buffer.Length);
                        while (readSize > 0)
                        {
                            totalDownloadedByte = readSize + totalDownloadedByte;
                            // Pumps pending Windows Forms messages between chunks.
                            System.Windows.Forms.Application.DoEvents();  
                            fileStream.Write(buffer, 0, readSize);
                            readSize = responseStream.Read(buffer, 0, buffer.Length);
                            // Maps the downloaded share to 0–20 using long integer division, e.g.
                            // 512 of 1024 bytes gives 10, so progress is 90. Without a known
                            // length (-1 when chunked) it stays at 80.
                            var value = totalBytes > 0 ? (totalDownloadedByte* 20) / totalBytes : 0;
                            ProgressValue = 80 + value;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "勘误表文件下载发生异常" + ex.Message);
                        ShowFailure("文件下载失败");
                        return;
                    }
                }
                // After the loop completes, progress is forced to 100 whatever the computed share
                // was. For example, an unknown length jumps straight from 80 to 100.
                Log.Information("勘误表文件下载成功"); 
                ProgressValue = 100; 
                FailedImgVisible = Visibility.Collapsed;
                SuccessImgVisible = Visibility.Visible;
                Message = "保存成功";
            }
            else
            {
                // Unlike ShowFailure, this branch sets only the message and images. The shared
                // tail below then hides the progress bar and shows the message and button.
                Log.Information("生成勘误表失败，原因" + response?.message);
                Message = "生成勘误表失败";
                FailedImgVisible = Visibility.Visible;
                SuccessImgVisible = Visibility.Collapsed;
            }
            // Shared tail for the success and generation-failure outcomes. A download failure has
            // already returned through ShowFailure.
            ExportingImgVisible = Visibility.Collapsed;
            ProgressVisible = Visibility.Collapsed;
            MsgVisible = Visibility.Visible;
            BtnVisible = Visibility.Visible;
        }

        /// <summary>
        /// Maps one mistake to the item shape the service expects, copying text fields and
        /// converting CorrectType and Confidence to integers.
        /// </summary>
        private ExportMistakeItem CreateItem(
            CorrectionMistake mistake)
        {
            // The mistake's first range is cast to a Word interop Range so the document can
            // resolve a page number. A negative result becomes an empty page string.
            var pageNumber = DocumentAssembly.GetIndexPageNumber((Microsoft.Office.Interop.Word.Range)mistake.GetFirstRange());

            var item = new ExportMistakeItem
            {
                context = mistake.Context,
                word = mistake.Word,
                page = pageNumber < 0 ? "" : pageNumber.ToString(),
                wordHtml = mistake.WordHtml,
                suggest = mistake.Suggestions.Select(x => x.Suggestion).ToArray(),
                handle_status = Converter.EnumToInt(mistake.CorrectType),
                position = mistake.PositionStart,
                type = mistake.Type,
                contextInfo = mistake.ContextInfo,
                um_error_level = Converter.EnumToInt(mistake.Confidence)
            };
            return item;
        }

        /// <summary>
        /// Swaps the progress view for the failure image, the message and the close button.
        /// </summary>
        private void ShowFailure(string message)
        {
            Message = message;
            ExportingImgVisible = Visibility.Collapsed;
            ProgressVisible = Visibility.Collapsed;
            FailedImgVisible = Visibility.Visible;
            MsgVisible = Visibility.Visible;
            BtnVisible = Visibility.Visible;
        }

        /// <summary>
        /// Sets DialogResult to true on every path, including failure, before closing the host
        /// window.
        /// </summary>
        private void DoClose()
        {
            Host.DialogResult = true;
            Host.Close();
        }
        /// <summary>
        /// Shows a save dialog pre-filled with the given file name and filter. It returns the
        /// chosen path, or null when the user cancels.
        /// </summary>
        public static string ChooseSaveFile(string filter, string fileName, string title)
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = fileName;
            saveFileDialog.Filter = filter;
            saveFileDialog.Title = title;
            if (saveFileDialog.ShowDialog() == true)
            {
                return saveFileDialog.FileName;
            }

            return null;
        }
    }
}
