namespace Quadalor_Common.Models.Corrections.CorrectionMistakes.MistakeTypes
{
    /// <summary>
    /// The rule that a finding belongs to: its own id, the ability id of its group, name and
    /// explanation.
    /// </summary>
    public class MistakeType
    {
        public int id { get; set; }

        public int belongId { get; set; }

        public string name { get; set; }

        public string desc { get; set; }
    }
}
