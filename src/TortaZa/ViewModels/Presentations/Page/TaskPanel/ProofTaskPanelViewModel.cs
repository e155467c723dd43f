using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Office.Interop.Word;
using Quadalor_Common.Common;
using Quadalor_Common.Core;
using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Corrections;
using TortaZa.Model.Corrections;
using TortaZa.Model.HostApplications;
using TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask;
using TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask.PublishingIndustry;
using TortaZa.Views.Forms.TaskPanels;

namespace TortaZa.ViewModels.Presentations.Page.TaskPanel
{
    /// <summary>
    /// The proof task pane: its pages, each for one kind of result. Work from other threads is
    /// done on the pane's thread.
    /// </summary>
    public class ProofTaskPanelViewModel : NotifyBase
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private ProofTaskSubOption selectedOption;

        public ProofTaskPanelViewModel(ProofTaskPanelView host)
        {
            StandardCheck = new StandardCheckViewModel { Host = host };
            Speeches = new SpeechesViewModel();
            AIPolish = new AIPolishViewModel { Host = host };
            PublishingIndustries = new List<ProofTaskListViewModel>
            {
                new ChapterViewModel(), new ChartViewModel(), new FormulaViewModel(), new LiteratureViewModel(), new NoteViewModel()
            };
            SubOptions = new ObservableCollection<ProofTaskSubOption> { StandardCheck, Speeches, AIPolish };
            PublishingIndustries.ForEach(x => SubOptions.Add(x));
            foreach (ProofTaskSubOption option in SubOptions)
            {
                option.ViewModelHoster = SubOptions;
            }
            SelectedOption = StandardCheck;
            NextCommand = new CommandBase { CommandAction = () => SelectedOption?.NextMistake() };
            PrevCommand = new CommandBase { CommandAction = () => SelectedOption?.PrevMistake() };
            ClearCommand = new CommandBase { CommandAction = () => Globals.ThisAddIn.GetActiveDocumentAssembly()?.ClearMistakes() };
        }

        public CommandBase NextCommand { get; }

        public CommandBase PrevCommand { get; }

        /// <summary>
        /// Clears the document's results: the pane, the kept entry and the marks.
        /// </summary>
        public CommandBase ClearCommand { get; }

        public StandardCheckViewModel StandardCheck { get; }

        public SpeechesViewModel Speeches { get; }

        public AIPolishViewModel AIPolish { get; }

        public List<ProofTaskListViewModel> PublishingIndustries { get; }

        public ObservableCollection<ProofTaskSubOption> SubOptions { get; }

        public ProofTaskSubOption SelectedOption
        {
            get => selectedOption;
            set
            {
                selectedOption = value;
                NotifyPropertyChanged(nameof(SelectedOption));
            }
        }

        /// <summary>
        /// Every mistake of the text check, one entry per occurrence: what is kept of a document.
        /// </summary>
        public ObservableCollection<CorrectionMistake> MistakeList => StandardCheck.SourceMistakes;

        /// <summary>
        /// Hands the mistakes to the page of their kind: polishing to the AI polish page, formula
        /// and format results to the publishing-industry pages of their class, the rest to the
        /// text check and its notes to the notes page.
        /// </summary>
        public void Initialize(List<CorrectionMistake> mistakes = null, bool isSaved = false, CorrectionTaskPanelSubdivides subdivide = CorrectionTaskPanelSubdivides.ALL)
        {
            dispatcher.Invoke(() =>
            {
                switch (subdivide)
                {
                    case CorrectionTaskPanelSubdivides.AIPolish:
                        AIPolish.Initialize(mistakes, isSaved, subdivide);
                        Show(AIPolish, mistakes);
                        break;
                    case CorrectionTaskPanelSubdivides.WordFormula:
                        foreach (ProofTaskListViewModel page in PublishingIndustries.Where(x => x.Accepts(mistakes)))
                        {
                            page.Initialize(mistakes, isSaved, subdivide);
                        }
                        break;
                    default:
                        StandardCheck.Initialize(mistakes?.Where(x => !(x is WordSpeechCorrectionMistake)).ToList(), isSaved, subdivide);
                        Speeches.Initialize(mistakes, isSaved, subdivide);
                        Show(StandardCheck, mistakes);
                        break;
                }
            });
        }

        private void Show(ProofTaskSubOption option, List<CorrectionMistake> mistakes)
        {
            if (mistakes != null)
            {
                SelectedOption = option;
            }
        }

        public void ClearMistakes()
        {
            dispatcher.Invoke(() =>
            {
                foreach (ProofTaskSubOption option in SubOptions)
                {
                    option.ClearMistakes();
                }
            });
        }

        /// <summary>
        /// A click in the document selects the row of the mistake under it.
        /// </summary>
        public void SelectMistake(Range range, SelectMistakeSource source)
        {
            WordCorrectionMistake clicked = new WordCorrectionMistake { PositionStart = range.Start, PositionEnd = range.End };
            clicked.SetRanges(new Type[] { typeof(Range) }, new object[] { range });
            dispatcher.Invoke(() => SelectedOption?.SelectMistake(clicked, source == SelectMistakeSource.Document ? SelectMistakeSource.MouseClick : source));
        }

        public List<CorrectionMistake> GetMistakeList()
        {
            return dispatcher.Invoke(() => StandardCheck.GetMistakeList());
        }

        /// <summary>
        /// Brings the text check's page to the front once a check is done.
        /// </summary>
        public void Actived()
        {
            dispatcher.Invoke(() =>
            {
                StandardCheck.IsChecked = true;
                SelectedOption = StandardCheck;
            });
        }
    }
}
