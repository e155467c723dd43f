// Plays Word's part for the add-in, and no more: it opens a text file as a document, loads the
// add-in and its ribbon, presses the ribbon buttons named on the command line, and prints the
// document as it stands at the end.
using System;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Ribbon;
using TortaZa;

namespace WordHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: WordHost <text file> [ribbon button ...]");
                return 2;
            }
            Application word = new Application();
            ThisAddIn addIn = new ThisAddIn(word);
            addIn.OnStartup();
            Globals.Ribbons.Quadalor_Menu.OnLoad();
            Document document = word.Documents.Open(args[0]);
            foreach (string name in args.Skip(1))
            {
                RibbonButton button = Globals.Ribbons.Quadalor_Menu.Buttons.FirstOrDefault(x => x.Name == name);
                if (button == null)
                {
                    Console.Error.WriteLine($"No button {name}; the ribbon has {string.Join(", ", Globals.Ribbons.Quadalor_Menu.Buttons.Select(x => x.Name))}.");
                    return 2;
                }
                button.PerformClick();
            }
            Console.WriteLine(document.Content.Text.Replace('\r', '\n'));
            addIn.OnShutdown();
            return 0;
        }
    }
}
