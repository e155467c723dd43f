using Microsoft.Office.Interop.Word;
using Quadalor_Common.Definitions;

namespace TortaZa.Model.Corrections
{
    /// <summary>
    /// A footnote or endnote: its reference mark in the text and its own text.
    /// </summary>
    public class WordNoteAssembly
    {
        public WordNoteAssembly(NoteTypes noteType)
        {
            NoteType = noteType;
        }

        public NoteTypes NoteType { get; }

        public Range ArticleRange { get; set; }

        public Range NoteRange { get; set; }

        public string Article { get; set; }

        public string Note { get; set; }
    }

    /// <summary>
    /// The header and footer of a page, as the dictionary keeps them.
    /// </summary>
    public class WordHeaderFooterAssembly
    {
    }
}
