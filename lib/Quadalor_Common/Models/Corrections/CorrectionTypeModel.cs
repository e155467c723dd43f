using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quadalor_Common.Core;

namespace Quadalor_Common.Models.Corrections
{
    /// <summary>
    /// A node of the correction-type tree. Leaves carry an ability id; a leaf with an Extend
    /// value is an option of the check rather than a mistake type.
    /// </summary>
    public class CorrectionTypeModel : NotifyBase, ICloneable
    {
        private bool? selected = true;

        public int SelfId { get; set; }

        public int ParentId { get; set; } = -1;

        public int Ability { get; set; }

        public string Name { get; set; }

        public string Extend { get; set; }

        public bool IsReadOnly { get; set; }

        public ObservableCollection<CorrectionTypeModel> Children { get; set; } = new ObservableCollection<CorrectionTypeModel>();

        /// <summary>
        /// Checking or unchecking a node does the same to all of its children.
        /// </summary>
        public bool? Selected
        {
            get => selected;
            set
            {
                selected = value;
                if (value.HasValue)
                {
                    foreach (CorrectionTypeModel child in Children)
                    {
                        child.Selected = value;
                    }
                }
                NotifyPropertyChanged(nameof(Selected));
            }
        }

        /// <summary>
        /// A copy of the node alone, without its children.
        /// </summary>
        public object Clone()
        {
            return new CorrectionTypeModel
            {
                SelfId = SelfId,
                ParentId = ParentId,
                Ability = Ability,
                Name = Name,
                Extend = Extend,
                IsReadOnly = IsReadOnly,
                selected = selected
            };
        }

        public void ClearThis()
        {
            Children.Clear();
        }

        public void Add(CorrectionTypeModel child)
        {
            Children.Add(child);
        }

        public CorrectionTypeModel FindById(int id)
        {
            return Find(x => x.SelfId == id);
        }

        public CorrectionTypeModel FindByAbility(int ability)
        {
            return Find(x => x.Ability != 0 && x.Ability == ability);
        }

        private CorrectionTypeModel Find(Func<CorrectionTypeModel, bool> match)
        {
            return match(this) ? this : Children.Select(x => x.Find(match)).FirstOrDefault(x => x != null);
        }

        /// <summary>
        /// A parent is selected when all of its children are, unselected when none is, and
        /// undecided (null) otherwise.
        /// </summary>
        public void SetTreeSelected()
        {
            if (!Children.Any())
            {
                return;
            }
            foreach (CorrectionTypeModel child in Children)
            {
                child.SetTreeSelected();
            }
            selected = Children.All(x => x.selected == true) ? true : Children.All(x => x.selected == false) ? (bool?)false : null;
            NotifyPropertyChanged(nameof(Selected));
        }

        /// <summary>
        /// Adds the ability ids of the selected leaves; options only when includeOptions.
        /// </summary>
        public void GetAbilities(List<string> abilities, bool includeOptions = true)
        {
            if (Children.Any())
            {
                foreach (CorrectionTypeModel child in Children)
                {
                    child.GetAbilities(abilities, includeOptions);
                }
            }
            else if (Selected == true && Ability != 0 && (includeOptions || Extend == null))
            {
                abilities.Add(Ability.ToString());
            }
        }
    }
}
