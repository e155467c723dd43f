/*
 * Runs a check of the active document and then shows its result page. Start sets CharsCount from
 * the document's text and hands this view model, with CorrectTypes, to CorrectNew. ShowResult
 * picks the next page in the same host from CorrectStatus: success or failure.
 */
using System.Collections.Generic;
using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Corrections;
using TortaZa.Model.HostApplications;
using TortaZa.Views.Presentations.Page.Correct;

namespace TortaZa.ViewModels.Presentations.Page.Correct
{
    /// <summary>
    /// A running check of the active document: its progress, and at its end the page of its
    /// result.
    /// </summary>
    public class CorrectingViewModel : ProgressPageViewModel<CorrectingView>
    {
        private int charsCount;

        public CorrectTypes CorrectTypes { get; set; }

        public List<CorrectionMistake> MistakeList { get; set; }

        /// <summary>
        /// The characters still waiting to be checked.
        /// </summary>
        public int CharsCount
        {
            get => charsCount;
            set
            {
                charsCount = value;
                NotifyPropertyChanged(nameof(CharsCount));
            }
        }

        public void Start()
        {
            DocumentAssembly document = Globals.ThisAddIn.GetActiveDocumentAssembly();
            // Needs an active document; CharsCount starts at the full length of the text
            // GetRangeChars answers.
            CharsCount = document.GetRangeChars().Length;
            // This view model is passed in, so the check reports its progress and its result
            // through it.
            document.CorrectNew(this, CorrectTypes);
        }

        protected override void ShowResult()
        {
            switch (CorrectStatus)
            {
                case TaskPanelStatusEum.FoundMistakes:
                case TaskPanelStatusEum.NoMistakes:
                    // A null MistakeList is shown as an empty list, so the page shows the
                    // no-mistakes message instead of failing. Any other status adds no page.
                    Host.ViewModel.AddContent(new CorrectionSuccessView(Host, MistakeList ?? new List<CorrectionMistake>()));
                    break;
                case TaskPanelStatusEum.Error:
                    Host.ViewModel.AddContent(new CorrectionFailedView(Host, CorrectMessage));
                    break;
            }
        }
    }
}
