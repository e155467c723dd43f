/*
 * Shows on one pane page the mistakes of a single class, matched with IsInstanceOfType so that
 * subclasses count too. Initialize clears the page and then takes each match in turn: unless the
 * list is a saved one, it calls InitRange with the Word host; it then marks the mistake shown,
 * subscribes to its changes and adds it to MistakeList. Last, it renders a copy of that list.
 * Accepts tells a caller whether a list holds any such mistake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Corrections;

namespace TortaZa.ViewModels.Presentations.Page.TaskPanel.ProofTask
{
    /// <summary>
    /// A pane page that lists the mistakes of one class and marks them all.
    /// </summary>
    public class ProofTaskListViewModel : ProofTaskSubOption
    {
        private readonly Type mistakeType;

        public ProofTaskListViewModel(string title, FrameworkElement view, Type mistakeType)
        {
            this.mistakeType = mistakeType;
            Name = view.GetType().FullName;
            Title = title;
            Control = view;
            Control.DataContext = this;
        }

        public bool Accepts(List<CorrectionMistake> mistakes)
        {
            // A null list gives false, since null never equals true.
            return mistakes?.Any(mistakeType.IsInstanceOfType) == true;
        }

        public override void Initialize(List<CorrectionMistake> mistakes = null, bool isSaved = false, CorrectionTaskPanelSubdivides industry = CorrectionTaskPanelSubdivides.ALL, int depth = 0)
        {
            // Clearing first keeps a repeated Initialize from adding the same mistakes twice.
            ClearMistakes();
            base.Initialize(mistakes, isSaved, industry, depth);
            foreach (CorrectionMistake mistake in mistakes?.Where(mistakeType.IsInstanceOfType) ?? Enumerable.Empty<CorrectionMistake>())
            {
                if (!isSaved)
                {
                    mistake.InitRange(AddinHost.Word);
                }
                mistake.IsShow = true;
                mistake.ModifiedEventPublisher.CorrectionMistakeModified += ModifiedHandler;
                MistakeList.Add(mistake);
            }
            RenderMistakes(MistakeList.ToList());
        }

        public override void ClearMistakes()
        {
            base.ClearMistakes();
            MistakeList.Clear();
            setTaskPanelStatusAndMessage();
        }
    }
}
