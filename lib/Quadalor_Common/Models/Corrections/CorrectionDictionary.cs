using System.Collections.Generic;
using System.Linq;
using Quadalor_Common.Util;

namespace Quadalor_Common.Models.Corrections
{
    /// <summary>
    /// One character of the document: its position and whether it stands in the uploaded text.
    /// </summary>
    public class CorrectionCharacter
    {
        public CorrectionCharacter(char character, bool visible, int position)
        {
            Character = character;
            Visible = visible;
            Position = position;
        }

        public char Character { get; }

        public bool Visible { get; }

        public int Position { get; set; }
    }

    /// <summary>
    /// A segment of at most 10000 upload characters waiting to be checked.
    /// </summary>
    public class SegmentQueue
    {
        public bool IsLast { get; set; }

        public string TextSegment { get; set; }
    }

    /// <summary>
    /// A text at its positions in one track (article, upload, placeholder or phonetic).
    /// </summary>
    public abstract class CorrectionRangeAbstract
    {
        private List<CorrectionCharacter> characters;

        protected CorrectionRangeAbstract(string text, int start, int end)
        {
            Text = text ?? string.Empty;
            Start = start;
            End = end < 0 ? start + Text.Length : end;
        }

        public string Text { get; }

        public int Start { get; set; }

        public int End { get; set; }

        /// <summary>
        /// The characters at their document positions. Unless the host sets them, each character
        /// of the text stands at the next position and is visible unless it is invisible.
        /// </summary>
        public List<CorrectionCharacter> Characters
        {
            get => characters ?? (characters = Text.Select((c, i) => new CorrectionCharacter(c, !HostHelper.IsInvisible(c), Start + i)).ToList());
            set => characters = value;
        }

        public void MoveTo(int start, int end)
        {
            int delta = start - Start;
            Characters.ForEach(x => x.Position += delta);
            Start = start;
            End = end;
        }
    }

    /// <summary>
    /// A paragraph: its text in the document and in each uploaded track.
    /// </summary>
    public abstract class CorrectionFragmentAbstract
    {
        public CorrectionRangeAbstract ArticleRange { get; private set; }

        public CorrectionRangeAbstract UploadRange { get; private set; }

        public CorrectionRangeAbstract PlaceholderRange { get; private set; }

        public CorrectionRangeAbstract PhoneticRange { get; private set; }

        public void AddCorrectionRange(CorrectionRangeAbstract article, CorrectionRangeAbstract upload, CorrectionRangeAbstract placeholder, CorrectionRangeAbstract phonetic)
        {
            ArticleRange = article;
            UploadRange = upload;
            PlaceholderRange = placeholder;
            PhoneticRange = phonetic;
        }

        /// <summary>
        /// Moves the article and upload ranges to new positions; returns their new ends.
        /// </summary>
        public int[] SetCorrectionRange(int[] articlePositions, int[] uploadPositions)
        {
            ArticleRange.MoveTo(articlePositions[0], articlePositions[1]);
            UploadRange.MoveTo(uploadPositions[0], uploadPositions[1]);
            return new int[] { ArticleRange.End, UploadRange.End };
        }

        public CorrectionRangeAbstract GetTrack(string track)
        {
            switch (track)
            {
                case CorrectionDictionaryAbstract.FormatTrack:
                    return PlaceholderRange;
                case CorrectionDictionaryAbstract.PhoneticTrack:
                    return PhoneticRange;
                default:
                    return UploadRange;
            }
        }
    }

    /// <summary>
    /// The document split into fragments. It maps positions in an uploaded text back to the
    /// document.
    /// </summary>
    public abstract class CorrectionDictionaryAbstract
    {
        public const string UploadTrack = "Upload";
        public const string FormatTrack = "Format";
        public const string PhoneticTrack = "Phonetic";
        public const int SectionLength = 10000;

        private readonly List<CorrectionFragmentAbstract> fragments = new List<CorrectionFragmentAbstract>();

        /// <summary>
        /// The fragment where the last sequential relocation ended.
        /// </summary>
        public int LocateIndex { get; set; }

        public string Article => Join(x => x.ArticleRange);

        public string Text => Join(x => x.UploadRange);

        public string Format => Join(x => x.PlaceholderRange);

        public string Phonetic => Join(x => x.PhoneticRange);

        private string Join(System.Func<CorrectionFragmentAbstract, CorrectionRangeAbstract> track)
        {
            lock (fragments)
            {
                return string.Concat(fragments.Select(x => track(x)?.Text));
            }
        }

        public void Add(CorrectionFragmentAbstract fragment)
        {
            lock (fragments)
            {
                fragments.Add(fragment);
            }
        }

        public void Clear()
        {
            lock (fragments)
            {
                fragments.Clear();
                LocateIndex = 0;
            }
        }

        /// <summary>
        /// Where the fragment's text starts in the joined article; -1 if it is not here.
        /// </summary>
        public int IndexOf(CorrectionFragmentAbstract fragment)
        {
            lock (fragments)
            {
                int index = fragments.IndexOf(fragment);
                return index < 0 ? -1 : fragments.Take(index).Sum(x => x.ArticleRange.Text.Length);
            }
        }

        /// <summary>
        /// The first fragment from index on whose article text is the given text; index then
        /// points past it.
        /// </summary>
        public CorrectionFragmentAbstract FindFragmentArticle(string text, ref int index)
        {
            lock (fragments)
            {
                for (int i = System.Math.Max(index, 0); i < fragments.Count; i++)
                {
                    if (fragments[i].ArticleRange.Text == text)
                    {
                        index = i + 1;
                        return fragments[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The uploaded text of the fragments from start on (at most length characters, in the
        /// document before end), cut at fragment bounds into sections of at most 10000
        /// characters; a longer fragment makes a section of its own.
        /// </summary>
        public List<string> GetTextsSections(int start, int length, int end)
        {
            List<string> sections = new List<string>();
            string section = string.Empty;
            lock (fragments)
            {
                foreach (CorrectionFragmentAbstract fragment in fragments)
                {
                    if (fragment.UploadRange.Start < start || fragment.UploadRange.Start >= start + length || fragment.ArticleRange.Start >= end)
                    {
                        continue;
                    }
                    string text = fragment.UploadRange.Text;
                    if (section.Length > 0 && section.Length + text.Length > SectionLength)
                    {
                        sections.Add(section);
                        section = string.Empty;
                    }
                    section += text;
                }
            }
            if (section.Length > 0 || sections.Count == 0)
            {
                sections.Add(section);
            }
            return sections;
        }

        /// <summary>
        /// Turns the mistake's positions in an uploaded text that starts at offset into document
        /// positions. Without a track, the upload track is used, or the format track when the
        /// search goes on from LocateIndex. A position that cannot be mapped becomes -1.
        /// </summary>
        public void Relocate(CorrectionMistake mistake, int offset, bool fromLocateIndex = false, string track = null)
        {
            track = track ?? (fromLocateIndex ? FormatTrack : UploadTrack);
            int start = offset + mistake.PositionStart;
            int end = offset + mistake.PositionEnd;
            lock (fragments)
            {
                int first = fromLocateIndex ? System.Math.Min(LocateIndex, fragments.Count) : 0;
                int startIndex = FindFragment(track, first, r => r.Start <= start && start < r.End);
                int endIndex = startIndex < 0 ? -1 : FindFragment(track, startIndex, r => r.Start < end && end <= r.End);
                if (startIndex < 0 || endIndex < 0)
                {
                    mistake.PositionStart = -1;
                    mistake.PositionEnd = -1;
                    return;
                }
                if (fromLocateIndex)
                {
                    LocateIndex = startIndex;
                }
                CorrectionFragmentAbstract startFragment = fragments[startIndex];
                CorrectionFragmentAbstract endFragment = fragments[endIndex];
                if (startFragment.GetTrack(track).Text == startFragment.UploadRange.Text && endFragment.GetTrack(track).Text == endFragment.UploadRange.Text)
                {
                    mistake.PositionStart = MapStart(startFragment, start - startFragment.GetTrack(track).Start);
                    mistake.PositionEnd = MapEnd(endFragment, end - endFragment.GetTrack(track).Start);
                }
                else
                {
                    // The track holds more than the upload text (placeholders, readings): the
                    // word is looked for in the fragment's visible characters.
                    List<CorrectionCharacter> visible = startFragment.ArticleRange.Characters.Where(x => x.Visible).ToList();
                    int index = new string(visible.Select(x => x.Character).ToArray()).IndexOf(mistake.Word ?? string.Empty);
                    bool found = index >= 0 && !string.IsNullOrEmpty(mistake.Word);
                    mistake.PositionStart = found ? visible[index].Position : -1;
                    mistake.PositionEnd = found ? visible[index + mistake.Word.Length - 1].Position + 1 : -1;
                }
            }
        }

        private int FindFragment(string track, int from, System.Func<CorrectionRangeAbstract, bool> match)
        {
            for (int i = from; i < fragments.Count; i++)
            {
                CorrectionRangeAbstract range = fragments[i].GetTrack(track);
                if (range != null && match(range))
                {
                    return i;
                }
            }
            return -1;
        }

        private static int MapStart(CorrectionFragmentAbstract fragment, int index)
        {
            List<CorrectionCharacter> visible = UploadCharacters(fragment);
            return index < visible.Count ? visible[index].Position : -1;
        }

        private static int MapEnd(CorrectionFragmentAbstract fragment, int index)
        {
            List<CorrectionCharacter> visible = UploadCharacters(fragment);
            return index <= visible.Count && index > 0 ? visible[index - 1].Position + 1 : -1;
        }

        /// <summary>
        /// The visible characters that stand for the fragment's upload text, one for one. Where
        /// the host lists more of them than the upload text holds, the surplus stands first: the
        /// marks of the empty paragraphs that were merged before the paragraph.
        /// </summary>
        private static List<CorrectionCharacter> UploadCharacters(CorrectionFragmentAbstract fragment)
        {
            List<CorrectionCharacter> visible = fragment.ArticleRange.Characters.Where(x => x.Visible).ToList();
            return visible.Skip(System.Math.Max(0, visible.Count - fragment.UploadRange.Text.Length)).ToList();
        }
    }

    public class CorrectionDictionary : CorrectionDictionaryAbstract
    {
    }

    public class CorrectionFragment : CorrectionFragmentAbstract
    {
    }

    public class CorrectionRange : CorrectionRangeAbstract
    {
        public CorrectionRange(string text, int start, int end) : base(text, start, end)
        {
        }
    }

    /// <summary>
    /// Makes the parts of a correction dictionary.
    /// </summary>
    public class CorrectionHostFactory
    {
        public CorrectionDictionaryAbstract CreateCorrectionDictionary()
        {
            return new CorrectionDictionary();
        }

        public CorrectionFragmentAbstract CreateCorrectionFragment()
        {
            return new CorrectionFragment();
        }

        /// <summary>
        /// A range of the text from start to end (-1: start plus the text's length); start then
        /// points to the range's end.
        /// </summary>
        public CorrectionRangeAbstract CreateCorrectionRange(string text, ref int start, int end)
        {
            CorrectionRange range = new CorrectionRange(text, start, end);
            start = range.End;
            return range;
        }
    }
}
