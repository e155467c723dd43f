/*
 * Keeps one DocumentAssembly for each Word document. Entries are added at startup for documents
 * already open, then on open, new and window activation, and removed before a document closes. On
 * window activation, the activated document's assembly is marked active and every other one is
 * cleared. GetActiveDocumentAssembly answers that active assembly, or null, to the ribbon and the
 * pages, and selection changes are forwarded to it. The first time a document is added, results
 * kept for it in App.CorrectionMistakeTemporary are put back in its pane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Tools;
using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Corrections;
using Quadalor_Common.Util;
using TortaZa.Model.HostApplications;
using Word = Microsoft.Office.Interop.Word;

namespace TortaZa
{
    /// <summary>
    /// The add-in that Word loads: it keeps a DocumentAssembly for each open document and tells
    /// it when its window is activated and when its selection changes.
    /// </summary>
    public class ThisAddIn : AddInBase
    {
        /// <summary>
        /// Keyed by the Word document object; every read and write takes a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<Word.Document, DocumentAssembly> documentAssemblies = new Dictionary<Word.Document, DocumentAssembly>();

        public ThisAddIn(Word.Application application)
        {
            Application = application;
            // Set in the constructor so the ribbon handlers and view models can reach this
            // instance through Globals.
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        public Word.Application Application { get; }

        public CustomTaskPaneCollection CustomTaskPanes { get; } = new CustomTaskPaneCollection();

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            Globals.Ribbons = new ThisRibbonCollection();
            Application.DocumentOpen += AddDocument;
            Application.NewDocument += AddDocument;
            Application.WindowActivate += Application_WindowActivate;
            Application.WindowSelectionChange += Application_WindowSelectionChange;
            Application.DocumentBeforeClose += Application_DocumentBeforeClose;
            // Documents already open when the add-in starts raise no DocumentOpen event, so they
            // are added here.
            foreach (Word.Document document in Application.Documents)
            {
                AddDocument(document);
            }
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            Application.DocumentOpen -= AddDocument;
            Application.NewDocument -= AddDocument;
            Application.WindowActivate -= Application_WindowActivate;
            Application.WindowSelectionChange -= Application_WindowSelectionChange;
            Application.DocumentBeforeClose -= Application_DocumentBeforeClose;
        }

        private void AddDocument(Word.Document document)
        {
            DocumentAssembly assembly;
            // The check and the insert happen under one lock, so two events for the same document
            // make only one assembly. A repeat call returns early, so kept results are restored
            // only on the first add.
            lock (documentAssemblies)
            {
                if (documentAssemblies.ContainsKey(document))
                {
                    return;
                }
                // The assembly is stamped with the current time in Unix form and told that its
                // host is Word.
                assembly = documentAssemblies[document] = new DocumentAssembly(document, Datetime.DateTime2Unix(DateTime.Now)) { Host = AddinHost.Word };
            }
            CorrectionInformationEntity kept = App.CorrectionMistakeTemporary.FindName(document.FullName, HostProducts.Word);
            // The null-conditional compared with true skips the restore both when nothing is kept
            // (null) and when the kept list is empty.
            if (kept?.CorrectionMistakes.Any() == true)
            {
                RestoreMistakes(assembly, kept);
            }
        }

        /// <summary>
        /// A document checked before in this session gets its kept results back in its pane, each
        /// found again in the document; those that cannot be found are left out.
        /// </summary>
        private static void RestoreMistakes(DocumentAssembly assembly, CorrectionInformationEntity kept)
        {
            // ReLocateMistake answers null for a mistake it cannot find again, and those are
            // dropped.
            List<CorrectionMistake> mistakes = kept.CorrectionMistakes.Select(assembly.ReLocateMistake).Where(x => x != null).ToList();
            // The pane is shown before its view model gets the list.
            assembly.ShowTaskPanel(true);
            assembly.Proof.ViewModel.Initialize(mistakes, true);
        }

        private void Application_WindowActivate(Word.Document document, Word.Window window)
        {
            // Added first so that a document first reached through activation still gets an
            // assembly; a document already known is ignored.
            AddDocument(document);
            lock (documentAssemblies)
            {
                foreach (DocumentAssembly assembly in documentAssemblies.Values)
                {
                    // Each assembly's flag is recomputed, so the ones for other documents lose
                    // their active flag.
                    assembly.IsActive = assembly.CurrentDocument == document;
                }
            }
        }

        private void Application_WindowSelectionChange(Word.Selection selection)
        {
            // Nothing happens when no assembly is active.
            GetActiveDocumentAssembly()?.SeletionChanged(selection);
        }

        private void Application_DocumentBeforeClose(Word.Document document, ref bool cancel)
        {
            lock (documentAssemblies)
            {
                documentAssemblies.Remove(document);
            }
        }

        public DocumentAssembly GetActiveDocumentAssembly()
        {
            lock (documentAssemblies)
            {
                // Answers the first assembly marked active, or null, for example before any window
                // has been activated.
                return documentAssemblies.Values.FirstOrDefault(x => x.IsActive);
            }
        }
    }
}
