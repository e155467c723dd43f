/*
 * Base of one pane page. It holds the page's mistakes in an observable list, a selected row index,
 * and a status line that is worked out from which mistakes are still shown and uncorrected.
 * Stepping moves SelectIndex, which checks that row, and then selects the mistake in the document;
 * SelectMistake only moves the index. Rendering marks every mistake and then recomputes the
 * status. Mistake events come in through ModifiedHandler, and subclasses override most members to
 * filter and count by level and type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quadalor_Common.Core;
using Quadalor_Common.Definitions;
using Quadalor_Common.Interfaces.Base;
using Quadalor_Common.Models.Events;

namespace Quadalor_Common.Models.Corrections
{
    /// <summary>
    /// One page of the proof task pane: a list of mistakes, the view that shows them, the
    /// selection and the status line. Subclasses refine the filtering and the rendering.
    /// </summary>
    public abstract class ProofTaskSubOption : NotifyBase
    {
        private string title;
        private bool isChecked = true;
        /// <summary>
        /// -1 means no row is selected; Initialize and ClearMistakes set it back.
        /// </summary>
        private int selectIndex = -1;
        private ObservableCollection<CorrectionMistake> mistakeList = new ObservableCollection<CorrectionMistake>();
        private ObservableCollection<ProofTaskSubOption> viewModelHoster;
        private TaskPanelStatusEum status = TaskPanelStatusEum.Undone;
        private string message = string.Empty;

        /// <summary>
        /// While set, a change of SelectIndex does not select the mistake in the document.
        /// </summary>
        protected bool isModifingAllMistake;

        public string Name { get; set; }

        public FrameworkElement Control { get; set; }

        public string Title
        {
            get => title;
            set
            {
                title = value;
                NotifyPropertyChanged(nameof(Title));
            }
        }

        public virtual ObservableCollection<ProofTaskSubOption> ViewModelHoster
        {
            get => viewModelHoster;
            set
            {
                viewModelHoster = value;
                NotifyPropertyChanged(nameof(ViewModelHoster));
            }
        }

        public virtual bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                NotifyPropertyChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// The selected row; the row at the index is checked, the others are not.
        /// </summary>
        public virtual int SelectIndex
        {
            get => selectIndex;
            set
            {
                // Checking and unchecking rows does not touch the document. An index of -1, or one
                // past the end, leaves every row unchecked.
                selectIndex = value;
                for (int i = 0; i < MistakeList.Count; i++)
                {
                    MistakeList[i].IsChecked = i == value;
                }
                NotifyPropertyChanged(nameof(SelectIndex));
            }
        }

        public virtual ObservableCollection<CorrectionMistake> MistakeList
        {
            get => mistakeList;
            set
            {
                mistakeList = value;
                NotifyPropertyChanged(nameof(MistakeList));
            }
        }

        public TaskPanelStatusEum Status
        {
            get => status;
            set
            {
                status = value;
                NotifyPropertyChanged(nameof(Status));
            }
        }

        public string Message
        {
            get => message;
            set
            {
                message = value;
                NotifyPropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// The view of a view model: "X.ViewModels.Y.ZViewModel" gives "X.Views.Y.ZView".
        /// </summary>
        public static string GetViewFullName(Type viewModelType)
        {
            // "App.ViewModels.Proof.SpellViewModel" becomes "App.Views.Proof.SpellView"; every
            // ".ViewModels." in the name is replaced.
            string name = viewModelType.FullName.Replace(".ViewModels.", ".Views.");
            // Only a trailing "Model" is cut; a name without it is returned after the replacement
            // alone.
            return name.EndsWith("Model") ? name.Substring(0, name.Length - "Model".Length) : name;
        }

        /// <summary>
        /// The base ignores all its arguments and only resets the selection, status and message;
        /// subclasses load the mistakes.
        /// </summary>
        public virtual void Initialize(List<CorrectionMistake> mistakes = null, bool isSaved = false, CorrectionTaskPanelSubdivides industry = CorrectionTaskPanelSubdivides.ALL, int depth = 0)
        {
            SelectIndex = -1;
            Status = TaskPanelStatusEum.Undone;
            Message = string.Empty;
        }

        public virtual List<CorrectionMistake> GetMistakeList(bool findInSource = true, bool selectPart = false)
        {
            // With selectPart, only rows still shown and not corrected are kept; findInSource has
            // no effect here.
            return MistakeList.Where(x => !selectPart || x.IsShow && !x.IsCorrect).ToList();
        }

        public virtual void RenderMistakes(List<CorrectionMistake> mistakes)
        {
            // isAll is true, so every given mistake is shown and marked whatever its level, type
            // or correction state; the status is computed afterwards from the new IsShow values.
            mistakes.ForEach(m => m.DispatchMarkMistake(MistakeCategoryTypes.All, null, true, AddinHost.Word));
            setTaskPanelStatusAndMessage();
        }

        public virtual void ClearMistakes()
        {
            // Iterates a copy of the list. Unmarking clears the document marks but leaves the rows
            // and their IsShow as they are.
            MistakeList.ToList().ForEach(m => m.UnmarkMistake());
            SelectIndex = -1;
        }

        protected virtual void ModifiedHandler(CorrectionMistake mistake, CorrectionMistakeModifiedEvents _event)
        {
            // Only an ignore removes the row, matched by reference; fixes and reverts just refresh
            // the status.
            if (_event == CorrectionMistakeModifiedEvents.SelectedIgnoreToNext)
            {
                MistakeList.Remove(mistake);
            }
            setTaskPanelStatusAndMessage();
        }

        protected virtual void setTaskPanelStatusAndMessage()
        {
            // Done while at least one row is still shown and uncorrected. Otherwise the page is
            // Undone and shows the no-mistakes message.
            bool any = MistakeList.Any(x => x.IsShow && !x.IsCorrect);
            Status = any ? TaskPanelStatusEum.Done : TaskPanelStatusEum.Undone;
            Message = any ? string.Empty : "暂无错误";
            // A hook that the base leaves empty, for subclasses that keep per-level counts.
            setMistakeCategoriesItemsCount();
        }

        protected virtual void setMistakeCategoriesItemsCount()
        {
        }

        protected virtual void CheckSelectIndex(out List<CorrectionMistake> totalMistake, out List<CorrectionMistake> shownMistakes, out CorrectionMistake checkedMistake)
        {
            totalMistake = MistakeList.ToList();
            shownMistakes = GetMistakeList(false, true);
            // The row that SelectIndex last checked, or null when the index is -1.
            checkedMistake = MistakeList.FirstOrDefault(x => x.IsChecked);
        }

        public virtual void NextMistake(SelectMistakeSource source = SelectMistakeSource.Direct)
        {
            // Does not wrap past the last row. From -1 on a non-empty list it selects row 0, and
            // on an empty list it does nothing.
            if (SelectIndex + 1 < MistakeList.Count)
            {
                SelectIndex++;
                // On a merged row this selects that row's current occurrence.
                MistakeList[SelectIndex].SelectMistake();
            }
        }

        public virtual void PrevMistake(SelectMistakeSource source = SelectMistakeSource.Direct)
        {
            // From 0 or -1 nothing happens, so stepping back cannot start a selection.
            if (SelectIndex > 0)
            {
                SelectIndex--;
                MistakeList[SelectIndex].SelectMistake();
            }
        }

        /// <summary>
        /// Selects the row whose mistake covers the given mistake's position.
        /// </summary>
        public virtual bool SelectMistake(CorrectionMistake mistake, SelectMistakeSource source = SelectMistakeSource.Direct)
        {
            // A row covering 10–15 matches a mistake at 12–14. On a merged row InRange also moves
            // that row's own SelectIndex to the occurrence found.
            int index = MistakeList.ToList().FindIndex(x => x.InRange(mistake.PositionStart, mistake.PositionEnd) != null);
            if (index >= 0)
            {
                // When nothing covers the position, the current selection is left unchanged and
                // false is returned.
                SelectIndex = index;
            }
            return index >= 0;
        }

        /// <summary>
        /// Accepts the tracked changes that a fix left in the range.
        /// </summary>
        protected void AcceptRevision(object range, IHostAssembly host)
        {
            // A null range, or a null host, is skipped without error.
            if (range != null)
            {
                host?.AcceptRevision(range);
            }
        }
    }
}
