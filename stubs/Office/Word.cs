// Stand-in for Word's object model (Microsoft.Office.Interop.Word), which is not served: a plain
// in-memory document with the members that the add-in calls. Text and ranges over it, per-character
// font marks, page = 1 + form feeds before the range end, and collections (formulas, shapes,
// tables, notes, fields) that stay empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public enum WdColor
    {
        wdColorAutomatic = -16777216
    }

    public enum WdUnderline
    {
        wdUnderlineNone = 0,
        wdUnderlineWavy = 11
    }

    public enum WdInformation
    {
        wdActiveEndAdjustedPageNumber = 1,
        wdActiveEndSectionNumber = 2,
        wdActiveEndPageNumber = 3
    }

    public enum WdOutlineLevel
    {
        wdOutlineLevelBodyText = 10
    }

    public enum WdNumberingRule
    {
        wdRestartSection = 1,
        wdRestartPage = 2
    }

    public enum WdNoteNumberStyle
    {
    }

    public enum WdEndnoteLocation
    {
        wdEndOfDocument = 1
    }

    public enum WdHeaderFooterIndex
    {
        wdHeaderFooterPrimary = 1
    }

    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);

    public delegate void ApplicationEvents4_NewDocumentEventHandler(Document Doc);

    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);

    public delegate void ApplicationEvents4_WindowSelectionChangeEventHandler(Selection Sel);

    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);

    /// <summary>
    /// The host: its documents, and the events that it raises as documents open, windows are
    /// activated and the selection moves.
    /// </summary>
    public class Application
    {
        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public event ApplicationEvents4_NewDocumentEventHandler NewDocument;
        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        public event ApplicationEvents4_WindowSelectionChangeEventHandler WindowSelectionChange;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;

        public Application()
        {
            Documents = new Documents(this);
        }

        public Documents Documents { get; }

        /// <summary>
        /// With no document open this is null, unlike Word, where reading ActiveDocument raises an
        /// error.
        /// </summary>
        public Document ActiveDocument { get; private set; }

        internal void Opened(Document document, bool isNew)
        {
            if (isNew)
            {
                NewDocument?.Invoke(document);
            }
            else
            {
                DocumentOpen?.Invoke(document);
            }
            Activate(document);
        }

        /// <summary>
        /// Brings the document's window to the front.
        /// </summary>
        public void Activate(Document document)
        {
            ActiveDocument = document;
            WindowActivate?.Invoke(document, document.ActiveWindow);
        }

        internal void SelectionChanged(Selection selection)
        {
            WindowSelectionChange?.Invoke(selection);
        }

        internal void Close(Document document)
        {
            bool cancel = false;
            DocumentBeforeClose?.Invoke(document, ref cancel);
            if (!cancel)
            {
                Documents.Remove(document);
                if (ActiveDocument == document)
                {
                    // As Word does, another open document's window comes to the front.
                    ActiveDocument = Documents.LastOrDefault();
                    if (ActiveDocument != null)
                    {
                        Activate(ActiveDocument);
                    }
                }
            }
        }
    }

    public class Documents : IEnumerable<Document>
    {
        private readonly Application application;
        private readonly List<Document> documents = new List<Document>();

        internal Documents(Application application)
        {
            this.application = application;
        }

        /// <summary>
        /// Opens a text file: its lines become paragraphs.
        /// </summary>
        public Document Open(string fileName)
        {
            return Add(Path.GetFullPath(fileName), File.ReadAllText(fileName), false);
        }

        public Document Add(string fullName, string text, bool isNew = true)
        {
            Document document = new Document(fullName, text) { Application = application };
            documents.Add(document);
            application.Opened(document, isNew);
            return document;
        }

        internal void Remove(Document document)
        {
            documents.Remove(document);
        }

        public IEnumerator<Document> GetEnumerator()
        {
            return documents.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal class CharacterFormat
    {
        public WdColor Shading = WdColor.wdColorAutomatic;
        public WdColor UnderlineColor = WdColor.wdColorAutomatic;
        public WdUnderline Underline = WdUnderline.wdUnderlineNone;
        public bool Superscript;
    }

    public class Document
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly List<CharacterFormat> formats = new List<CharacterFormat>();
        private readonly List<WeakReference<Range>> ranges = new List<WeakReference<Range>>();

        /// <summary>
        /// A document of the given text; line ends become paragraph marks, and the text always
        /// ends with one.
        /// </summary>
        public Document(string fullName, string content)
        {
            FullName = fullName;
            string normalized = (content ?? string.Empty).Replace("\r\n", "\r").Replace('\n', '\r');
            if (!normalized.EndsWith("\r"))
            {
                normalized += "\r";
            }
            text.Append(normalized);
            formats.AddRange(normalized.Select(c => new CharacterFormat()));
            ActiveWindow = new Window(this);
            Sections = new Sections(this);
        }

        public Application Application { get; internal set; }

        public string FullName { get; }

        public Window ActiveWindow { get; }

        public Range Content => Range(0, text.Length);

        public OMaths OMaths { get; } = new OMaths();

        public Shapes Shapes { get; } = new Shapes();

        public InlineShapes InlineShapes { get; } = new InlineShapes();

        public Tables Tables { get; } = new Tables();

        public Footnotes Footnotes { get; } = new Footnotes();

        public Endnotes Endnotes { get; } = new Endnotes();

        public Sections Sections { get; }

        public Range Range(int start, int end)
        {
            Range range = new Range(this, start, end);
            lock (ranges)
            {
                if (ranges.Count > 1000)
                {
                    ranges.RemoveAll(x => !x.TryGetTarget(out _));
                }
                ranges.Add(new WeakReference<Range>(range));
            }
            return range;
        }

        public Range Range(ref object start, ref object end)
        {
            return Range(Convert.ToInt32(start), Convert.ToInt32(end));
        }

        public void Close()
        {
            Application?.Close(this);
        }

        internal int Clamp(int position)
        {
            return Math.Max(0, Math.Min(position, text.Length));
        }

        internal string GetText(int start, int end)
        {
            return end > start ? text.ToString(start, end - start) : string.Empty;
        }

        /// <summary>
        /// Puts the text in place of start to end; the ranges after it move with the text.
        /// </summary>
        internal void Replace(Range edited, string value)
        {
            int start = edited.Start, end = edited.End;
            value = value ?? string.Empty;
            text.Remove(start, end - start).Insert(start, value);
            formats.RemoveRange(start, end - start);
            formats.InsertRange(start, value.Select(c => new CharacterFormat()));
            int delta = value.Length - (end - start);
            lock (ranges)
            {
                foreach (WeakReference<Range> reference in ranges)
                {
                    if (reference.TryGetTarget(out Range range) && range != edited)
                    {
                        range.Shift(start, end, delta);
                    }
                }
            }
            edited.SetRange(start, start + value.Length);
        }

        internal IEnumerable<CharacterFormat> Formats(int start, int end)
        {
            if (end == start && start < formats.Count)
            {
                return new[] { formats[start] };
            }
            return formats.Skip(start).Take(end - start);
        }

        internal int PageOf(int end)
        {
            return 1 + GetText(0, end).Count(c => c == '\f');
        }
    }

    public class Window
    {
        internal Window(Document document)
        {
            Selection = new Selection(document);
        }

        public Selection Selection { get; }
    }

    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        public int Start { get; private set; }

        public int End { get; private set; }

        public Range Range => document.Range(Start, End);

        internal void Set(int start, int end)
        {
            Start = start;
            End = end;
            document.Application?.SelectionChanged(this);
        }
    }

    public class Range
    {
        private readonly Document document;
        private int start;
        private int end;

        internal Range(Document document, int start, int end)
        {
            this.document = document;
            SetRange(start, end);
        }

        public int Start
        {
            get => start;
            set
            {
                start = document.Clamp(value);
                end = Math.Max(start, end);
            }
        }

        public int End
        {
            get => end;
            set => end = Math.Max(start, document.Clamp(value));
        }

        public string Text
        {
            get => document.GetText(start, end);
            set => document.Replace(this, value);
        }

        public Font Font => new Font(document, this);

        public Fields Fields { get; } = new Fields();

        public ListParagraphs ListParagraphs { get; } = new ListParagraphs();

        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();

        public ListFormat ListFormat { get; } = new ListFormat();

        public Revisions Revisions { get; } = new Revisions();

        /// <summary>
        /// The picture of the range; the plain document has none.
        /// </summary>
        public object EnhMetaFileBits => null;

        public void SetRange(int start, int end)
        {
            this.start = document.Clamp(start);
            this.end = Math.Max(this.start, document.Clamp(end));
        }

        public void Select()
        {
            document.ActiveWindow.Selection.Set(start, end);
        }

        public object get_Information(WdInformation type)
        {
            // Only the section number is answered apart: every other type gives the page, and the
            // adjusted page number ignores any page-numbering start, unlike Word, which answers
            // each type from its layout and settings.
            return type == WdInformation.wdActiveEndSectionNumber ? 1 : document.PageOf(end);
        }

        internal void Shift(int editStart, int editEnd, int delta)
        {
            start = Move(start, editStart, editEnd, delta);
            end = Math.Max(start, Move(end, editStart, editEnd, delta));
        }

        private static int Move(int position, int editStart, int editEnd, int delta)
        {
            if (position >= editEnd)
            {
                return position + delta;
            }
            return position > editStart ? Math.Min(position, editEnd + delta) : position;
        }
    }

    /// <summary>
    /// The character format of a range: a value read is the one all its characters share, else
    /// 9999999 (undefined).
    /// </summary>
    public class Font
    {
        private const int Undefined = 9999999;
        private readonly Document document;
        private readonly Range range;

        internal Font(Document document, Range range)
        {
            this.document = document;
            this.range = range;
        }

        private IEnumerable<CharacterFormat> Formats => document.Formats(range.Start, range.End);

        private T Read<T>(Func<CharacterFormat, T> read)
        {
            List<T> values = Formats.Select(read).Distinct().ToList();
            return values.Count == 1 ? values[0] : (T)(object)Undefined;
        }

        public Shading Shading => new Shading(this);

        public WdColor UnderlineColor
        {
            get => Read(x => x.UnderlineColor);
            set => Formats.ToList().ForEach(x => x.UnderlineColor = value);
        }

        public WdUnderline Underline
        {
            get => Read(x => x.Underline);
            set => Formats.ToList().ForEach(x => x.Underline = value);
        }

        public int Superscript
        {
            get => Read(x => x.Superscript ? -1 : 0);
            set => Formats.ToList().ForEach(x => x.Superscript = value != 0);
        }

        internal WdColor ShadingColor
        {
            get => Read(x => x.Shading);
            set => Formats.ToList().ForEach(x => x.Shading = value);
        }
    }

    public class Shading
    {
        private readonly Font font;

        internal Shading(Font font)
        {
            this.font = font;
        }

        public WdColor BackgroundPatternColor
        {
            get => font.ShadingColor;
            set => font.ShadingColor = value;
        }
    }

    public class ParagraphFormat
    {
        public WdOutlineLevel OutlineLevel { get; set; } = WdOutlineLevel.wdOutlineLevelBodyText;
    }

    /// <summary>
    /// The plain document keeps no tracked changes, so there are none to accept.
    /// </summary>
    public class Revisions
    {
        public void AcceptAll()
        {
        }
    }

    /// <summary>
    /// A collection of the object model: 1-based; it stays empty.
    /// </summary>
    public class WordCollection<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count => items.Count;

        public T this[int index] => items[index - 1];

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class OMath
    {
        public Range Range { get; set; }
    }

    public class OMaths : WordCollection<OMath>
    {
    }

    public class Shape
    {
        public Microsoft.Office.Core.MsoShapeType Type { get; set; }

        public Microsoft.Office.Core.MsoTriState Visible { get; set; } = Microsoft.Office.Core.MsoTriState.msoTrue;

        public Range Anchor { get; set; }
    }

    public class Shapes : WordCollection<Shape>
    {
    }

    public class InlineShape
    {
        public Range Range { get; set; }
    }

    public class InlineShapes : WordCollection<InlineShape>
    {
    }

    public class Table
    {
        public Range Range { get; set; }
    }

    public class Tables : WordCollection<Table>
    {
    }

    public class Footnote
    {
        public Range Range { get; set; }

        public Range Reference { get; set; }

        public int Index { get; set; }
    }

    public class Footnotes : WordCollection<Footnote>
    {
        public WdNumberingRule NumberingRule { get; set; }

        public WdNoteNumberStyle NumberStyle { get; set; }
    }

    public class Endnote : Footnote
    {
    }

    public class Endnotes : WordCollection<Endnote>
    {
        public WdNumberingRule NumberingRule { get; set; }

        public WdNoteNumberStyle NumberStyle { get; set; }

        public WdEndnoteLocation Location { get; set; } = WdEndnoteLocation.wdEndOfDocument;
    }

    public class Field
    {
        public Range Code { get; set; }
    }

    public class Fields : WordCollection<Field>
    {
    }

    public class ListFormat
    {
        public string ListString { get; set; }
    }

    public class Paragraph
    {
        public Range Range { get; set; }
    }

    public class ListParagraphs : WordCollection<Paragraph>
    {
    }

    /// <summary>
    /// The plain document is one section with one page setup and no header text.
    /// </summary>
    public class Section
    {
        internal Section(Document document)
        {
            Document = document;
        }

        private Document Document { get; }

        public Range Range => Document.Content;

        public PageSetup PageSetup { get; } = new PageSetup();

        public HeadersFooters Headers { get; } = new HeadersFooters();
    }

    public class Sections
    {
        private readonly Section section;

        internal Sections(Document document)
        {
            section = new Section(document);
        }

        /// <summary>
        /// Any index gives the one section, unlike Word, where an index past the section count
        /// raises an error.
        /// </summary>
        public Section this[int index] => section;
    }

    public class PageSetup
    {
        public int OddAndEvenPagesHeaderFooter { get; set; }
    }

    public class HeaderFooter
    {
        private Range range;

        public Range Range => range ?? (range = new Document(string.Empty, string.Empty).Content);
    }

    public class HeadersFooters
    {
        private readonly HeaderFooter primary = new HeaderFooter();

        /// <summary>
        /// Every index gives the same header, unlike Word, where the first-page and even-page
        /// headers are separate from the primary one.
        /// </summary>
        public HeaderFooter this[WdHeaderFooterIndex index] => primary;
    }
}
