/*
 * A proposed replacement text with the service's confidence. Equality, hashing and both operators
 * look at the text alone, so lists and sets treat suggestions with the same text as one.
 */
namespace Quadalor_Common.Models.Corrections.CorrectionMistakes
{
    /// <summary>
    /// A replacement that the service proposes. Two suggestions are equal when their texts are.
    /// </summary>
    public class CorrectionMistakeSuggestion
    {
        public CorrectionMistakeSuggestion()
        {
        }

        /// <summary>
        /// Confidence is stored but plays no part in equality.
        /// </summary>
        public CorrectionMistakeSuggestion(string suggestion, double confidence)
        {
            Suggestion = suggestion;
            Confidence = confidence;
        }

        public string Suggestion { get; set; }

        public double Confidence { get; set; }

        public override string ToString()
        {
            return Suggestion;
        }

        public override bool Equals(object obj)
        {
            // "colour" at 0.9 equals "colour" at 0.2, and a suggestion never equals an object of
            // another type.
            return obj is CorrectionMistakeSuggestion other && other.Suggestion == Suggestion;
        }

        public override int GetHashCode()
        {
            // A null text hashes to 0; two null texts are also equal, so hashing and equality
            // agree.
            return Suggestion?.GetHashCode() ?? 0;
        }

        public static bool operator ==(CorrectionMistakeSuggestion left, CorrectionMistakeSuggestion right)
        {
            // The static object.Equals returns true for two nulls and false when only one side is
            // null. Otherwise it calls the override above, so the operator never throws on null.
            return Equals(left, right);
        }

        public static bool operator !=(CorrectionMistakeSuggestion left, CorrectionMistakeSuggestion right)
        {
            return !Equals(left, right);
        }
    }
}
