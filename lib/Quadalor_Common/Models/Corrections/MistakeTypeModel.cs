using System.Collections.Generic;
using Newtonsoft.Json;
using Quadalor_Common.Core;

namespace Quadalor_Common.Models.Corrections
{
    /// <summary>
    /// A node of the mistake-type tree: a group with its types in list (and optional
    /// subclasses), or a type with its ability ids.
    /// </summary>
    public class MistakeTypeModel : NotifyBase
    {
        private bool? isChecked = true;

        public int main_id { get; set; }

        public string name { get; set; }

        public List<int> ability_ids { get; set; }

        public List<MistakeTypeModel> list { get; set; } = new List<MistakeTypeModel>();

        public List<MistakeTypeModel> subclass { get; set; }

        public bool? IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                NotifyPropertyChanged(nameof(IsChecked));
            }
        }

        [JsonIgnore]
        public int MistakesCount { get; set; }

        [JsonIgnore]
        public List<CorrectionMistake> Mistakes { get; set; }

        /// <summary>
        /// A copy of the node without its children: the type filters add the children that
        /// were found.
        /// </summary>
        public MistakeTypeModel Clone()
        {
            return new MistakeTypeModel
            {
                main_id = main_id,
                name = name,
                ability_ids = ability_ids,
                IsChecked = IsChecked
            };
        }
    }
}
