// Stand-in of the remote proofreading service, for development and tests: the wrong->right word
// table (words.json beside the program) and the findings it makes in a posted text.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ApiServer
{
    /// <summary>
    /// One row of words.json. Kind is correct, note, phonetic or polish; Level is the confidence
    /// the add-in reads (1 high, 2 medium, 3 low, 4 custom, 5 risk).
    /// </summary>
    public class WordEntry
    {
        public string Wrong { get; set; }

        public string Right { get; set; }

        public string Kind { get; set; }

        public int Id { get; set; }

        public int BelongId { get; set; }

        public string Name { get; set; }

        public string Desc { get; set; }

        public int Level { get; set; }
    }

    /// <summary>
    /// A finding, with the property names of the add-in's CorrectionMistake.
    /// </summary>
    public class Mistake
    {
        public int PositionStart { get; set; }

        public int PositionEnd { get; set; }

        public string Word { get; set; }

        public string WordHtml { get; set; }

        public string Context { get; set; }

        public string ContextInfo { get; set; }

        public List<MistakeSuggestion> Suggestions { get; set; } = new List<MistakeSuggestion>();

        public MistakeType Type { get; set; }

        public int Confidence { get; set; }
    }

    public class MistakeSuggestion
    {
        public string Suggestion { get; set; }

        public double Confidence { get; set; }
    }

    /// <summary>
    /// The rule of a finding, as the add-in's MistakeType reads it.
    /// </summary>
    public class MistakeType
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("belongId")]
        public int BelongId { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("desc")]
        public string Desc { get; set; }
    }

    public class WordTable
    {
        private static readonly char[] LineBreaks = { '\n', '\r' };

        private readonly List<WordEntry> entries;

        public WordTable(List<WordEntry> entries)
        {
            this.entries = entries;
        }

        /// <summary>
        /// Reads the table from the file.
        /// </summary>
        public static WordTable Load(string path)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            return new WordTable(JsonSerializer.Deserialize<List<WordEntry>>(File.ReadAllText(path), options));
        }

        /// <summary>
        /// Every occurrence in the text of every entry of the kind, in text order. A non-empty
        /// ability (a comma list of belongIds) keeps only the entries of those ids.
        /// </summary>
        public List<Mistake> Find(string text, string kind, string ability = null)
        {
            List<Mistake> mistakes = new List<Mistake>();
            if (string.IsNullOrEmpty(text))
            {
                return mistakes;
            }
            HashSet<string> abilities = new HashSet<string>((ability ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            foreach (WordEntry entry in entries.Where(x => x.Kind == kind && !string.IsNullOrEmpty(x.Wrong)))
            {
                if (abilities.Count > 0 && !abilities.Contains(entry.BelongId.ToString()))
                {
                    continue;
                }
                for (int start = text.IndexOf(entry.Wrong, StringComparison.Ordinal); start >= 0; start = text.IndexOf(entry.Wrong, start + entry.Wrong.Length, StringComparison.Ordinal))
                {
                    mistakes.Add(ToMistake(entry, text, start));
                }
            }
            return mistakes.OrderBy(x => x.PositionStart).ToList();
        }

        private static Mistake ToMistake(WordEntry entry, string text, int start)
        {
            int end = start + entry.Wrong.Length;
            int lineStart = start == 0 ? 0 : text.LastIndexOfAny(LineBreaks, start - 1) + 1;
            int lineEnd = text.IndexOfAny(LineBreaks, end);
            if (lineEnd < 0)
            {
                lineEnd = text.Length;
            }
            return new Mistake
            {
                PositionStart = start,
                PositionEnd = end,
                Word = entry.Wrong,
                WordHtml = entry.Wrong,
                Context = text.Substring(lineStart, lineEnd - lineStart),
                ContextInfo = "",
                Suggestions = new List<MistakeSuggestion> { new MistakeSuggestion { Suggestion = entry.Right, Confidence = 1 } },
                Type = new MistakeType { Id = entry.Id, BelongId = entry.BelongId, Name = entry.Name, Desc = entry.Desc },
                Confidence = entry.Level
            };
        }
    }
}
