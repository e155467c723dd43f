/*
 * Pairs a mistake level with a count for the pane's level switcher. Title gives the label, and
 * ItemCount raises a change so a bound count updates as mistakes are fixed or ignored. CategoryID
 * and IsEnabled are fixed at construction.
 */
using Quadalor_Common.Core;
using Quadalor_Common.Definitions;

namespace Quadalor_Common.Models.Corrections
{
    /// <summary>
    /// A mistake level of the pane with the number of its mistakes.
    /// </summary>
    public class CorrectionCategoryModel : NotifyBase
    {
        private int itemCount;

        /// <summary>
        /// The constructor writes through the ItemCount setter, so the change is raised here too,
        /// though nothing is subscribed yet.
        /// </summary>
        public CorrectionCategoryModel(MistakeCategoryTypes categoryId, int itemCount, bool isEnabled, bool isChecked)
        {
            CategoryID = categoryId;
            ItemCount = itemCount;
            IsEnabled = isEnabled;
        }

        public MistakeCategoryTypes CategoryID { get; }

        public string Title
        {
            get
            {
                switch (CategoryID)
                {
                    case MistakeCategoryTypes.HighLevel:
                        return "高";
                    case MistakeCategoryTypes.MediumLevel:
                        return "中";
                    case MistakeCategoryTypes.LowLevel:
                        return "低";
                    case MistakeCategoryTypes.CustomCorrection:
                        return "自定义";
                    case MistakeCategoryTypes.RiskLevel:
                        return "风险";
                    case MistakeCategoryTypes.Correction:
                        return "已修改";
                    // Reached by All and by any value outside the declared members, so those get
                    // the same label.
                    default:
                        return "全部";
                }
            }
        }

        public bool IsEnabled { get; }

        public int ItemCount
        {
            get => itemCount;
            set
            {
                // A setter that assigns the same value still raises the change.
                itemCount = value;
                NotifyPropertyChanged(nameof(ItemCount));
            }
        }
    }
}
