using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Quadalor_Common.Common;
using Quadalor_Common.Core;
using Quadalor_Common.Definitions;
using Quadalor_Common.Models.Corrections.CorrectionMistakes;
using Quadalor_Common.Models.Corrections.CorrectionMistakes.MistakeTypes;
using Quadalor_Common.Models.Events;

namespace Quadalor_Common.Models.Corrections
{
    /// <summary>
    /// A finding of the service. Its ranges in the host are kept as objects; a host's subclass
    /// does the marking, replacing and selecting. A row that merges identical findings keeps its
    /// occurrences in MistakeList.
    /// </summary>
    public class CorrectionMistake : NotifyBase
    {
        private bool isShow;
        private bool isCorrect;
        private bool isChecked;

        public int PositionStart { get; set; }

        public int PositionEnd { get; set; }

        public string Word { get; set; }

        public string WordHtml { get; set; }

        public string Context { get; set; }

        public string ContextInfo { get; set; }

        public List<CorrectionMistakeSuggestion> Suggestions { get; set; } = new List<CorrectionMistakeSuggestion>();

        public MistakeType Type { get; set; } = new MistakeType();

        public MistakeCategoryTypes Confidence { get; set; }

        public bool IsPremium { get; set; }

        public string Extends { get; set; }

        public MistakeCorrectTypes CorrectType { get; set; }

        [JsonIgnore]
        public bool IsShow
        {
            get => isShow;
            set
            {
                isShow = value;
                NotifyPropertyChanged(nameof(IsShow));
            }
        }

        [JsonIgnore]
        public bool IsCorrect
        {
            get => isCorrect;
            set
            {
                isCorrect = value;
                NotifyPropertyChanged(nameof(IsCorrect));
            }
        }

        [JsonIgnore]
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                NotifyPropertyChanged(nameof(IsChecked));
            }
        }

        [JsonIgnore]
        public List<object> Ranges { get; private set; } = new List<object>();

        [JsonIgnore]
        public List<CorrectionMistake> MistakeList { get; private set; } = new List<CorrectionMistake>();

        [JsonIgnore]
        public int SelectIndex { get; set; }

        [JsonIgnore]
        public CorrectionMistakeModifiedEventPublisher ModifiedEventPublisher { get; private set; } = new CorrectionMistakeModifiedEventPublisher();

        [JsonIgnore]
        public CommandBase FixCommand => new CommandBase { CommandAction = FixMistakes };

        [JsonIgnore]
        public CommandBase IgnoreCommand => new CommandBase { CommandAction = IgnoreMistake };

        /// <summary>
        /// Binds host ranges to this mistake; each value must be of the type at the same index.
        /// </summary>
        public void SetRanges(Type[] types, object[] values)
        {
            Ranges = values.Where((value, i) => value != null && types[i].IsInstanceOfType(value)).ToList();
        }

        public object GetFirstRange()
        {
            return Ranges.FirstOrDefault();
        }

        /// <summary>
        /// Binds the stored positions to the host document when no range is bound yet.
        /// </summary>
        public virtual void InitRange(AddinHost host)
        {
        }

        public T Clone<T>() where T : CorrectionMistake, new()
        {
            T clone = new T
            {
                PositionStart = PositionStart,
                PositionEnd = PositionEnd,
                Word = Word,
                WordHtml = WordHtml,
                Context = Context,
                ContextInfo = ContextInfo,
                Suggestions = Suggestions.ToList(),
                Type = Type,
                Confidence = Confidence,
                IsPremium = IsPremium,
                Extends = Extends,
                CorrectType = CorrectType,
                IsShow = IsShow,
                IsCorrect = IsCorrect,
                Ranges = Ranges.ToList(),
                ModifiedEventPublisher = ModifiedEventPublisher
            };
            return clone;
        }

        /// <summary>
        /// This mistake, or the occurrence of a merged row, that covers start to end; null if none.
        /// </summary>
        public CorrectionMistake InRange(int start, int end)
        {
            if (MistakeList.Any())
            {
                int index = MistakeList.FindIndex(x => x.Covers(start, end));
                if (index >= 0)
                {
                    SelectIndex = index;
                    return MistakeList[index];
                }
                return null;
            }
            return Covers(start, end) ? this : null;
        }

        protected virtual bool Covers(int start, int end)
        {
            return PositionStart <= start && end <= PositionEnd;
        }

        #region 合并错误

        public void AddMistake(CorrectionMistake mistake)
        {
            if (!MistakeList.Contains(mistake))
            {
                MistakeList.Add(mistake);
                // The row follows its occurrences as they are fixed, reverted, ignored or
                // filtered out.
                mistake.PropertyChanged += (sender, e) =>
                {
                    SetIsShow();
                    SetIsCorrect();
                };
            }
        }

        public void NextMistake()
        {
            if (SelectIndex + 1 < MistakeList.Count)
            {
                SelectIndex++;
            }
            SelectMistake();
        }

        public void PrevMistake()
        {
            if (SelectIndex > 0)
            {
                SelectIndex--;
            }
            SelectMistake();
        }

        /// <summary>
        /// A merged row is shown while one of its occurrences is.
        /// </summary>
        public void SetIsShow()
        {
            if (MistakeList.Any())
            {
                IsShow = MistakeList.Any(x => x.IsShow);
            }
        }

        /// <summary>
        /// A merged row is corrected once all of its occurrences are.
        /// </summary>
        public void SetIsCorrect()
        {
            if (MistakeList.Any())
            {
                IsCorrect = MistakeList.All(x => x.IsCorrect);
            }
        }

        #endregion

        #region 文档操作

        /// <summary>
        /// Shows and marks the mistake when it is still to fix and its level and type are
        /// selected (every listed mistake when isAll); hides it and clears its mark otherwise. A
        /// merged row does so for each occurrence.
        /// </summary>
        public void DispatchMarkMistake(MistakeCategoryTypes level, string[] types, bool isAll, AddinHost host)
        {
            if (MistakeList.Any())
            {
                MistakeList.ForEach(x => x.DispatchMarkMistake(level, types, isAll, host));
                return;
            }
            bool levelSelected = level == MistakeCategoryTypes.All || level == Confidence;
            bool typeSelected = types != null && types.Contains(Type.belongId.ToString());
            IsShow = isAll || !IsCorrect && levelSelected && typeSelected;
            if (IsShow)
            {
                MarkMistake(host);
            }
            else
            {
                UnmarkMistake();
            }
        }

        protected virtual void MarkMistake(AddinHost host)
        {
        }

        public virtual void UnmarkMistake()
        {
        }

        /// <summary>
        /// Puts the first suggestion in place of the word; on a corrected mistake puts the word
        /// back. A merged row fixes each of its occurrences that is still to fix, and keeps them
        /// so that one can be reverted later.
        /// </summary>
        public void FixMistakes()
        {
            if (MistakeList.Any())
            {
                MistakeList.Where(x => !x.IsCorrect).ToList().ForEach(x => x.FixMistakes());
                IsCorrect = true;
                IsShow = false;
                ModifiedEventPublisher.Publish(this, CorrectionMistakeModifiedEvents.FixMistake);
                return;
            }
            if (IsCorrect)
            {
                UnmarkMistake();
                ReplaceText(Word);
                IsCorrect = false;
                CorrectType = MistakeCorrectTypes.Unhandled;
                ModifiedEventPublisher.Publish(this, CorrectionMistakeModifiedEvents.UnfixMistake);
            }
            else if (Suggestions.Any())
            {
                UnmarkMistake();
                ReplaceText(Suggestions[0].Suggestion);
                IsCorrect = true;
                CorrectType = MistakeCorrectTypes.Corrected;
                ModifiedEventPublisher.Publish(this, CorrectionMistakeModifiedEvents.SelectedReplaceSuggestion);
            }
        }

        protected virtual void ReplaceText(string text)
        {
        }

        /// <summary>
        /// Ignores the selected occurrence of a merged row, or this mistake.
        /// </summary>
        public void IgnoreMistake()
        {
            CorrectionMistake target = MistakeList.Any() ? MistakeList[Math.Min(SelectIndex, MistakeList.Count - 1)] : this;
            target.UnmarkMistake();
            target.IsShow = false;
            target.CorrectType = MistakeCorrectTypes.Ignored;
            target.ModifiedEventPublisher.Publish(target, CorrectionMistakeModifiedEvents.SelectedIgnoreToNext);
            ModifiedEventPublisher.Publish(this, CorrectionMistakeModifiedEvents.IgnoreMistake);
        }

        public void SelectMistake()
        {
            if (MistakeList.Any())
            {
                MistakeList[Math.Min(Math.Max(SelectIndex, 0), MistakeList.Count - 1)].SelectRange();
            }
            else
            {
                SelectRange();
            }
        }

        protected virtual void SelectRange()
        {
        }

        #endregion

        public override string ToString()
        {
            return $"{Word}({PositionStart}-{PositionEnd})";
        }
    }
}
