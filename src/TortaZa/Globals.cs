namespace TortaZa
{
    /// <summary>
    /// The add-in and its ribbons, as the rest of the add-in reaches them.
    /// </summary>
    public static class Globals
    {
        public static ThisAddIn ThisAddIn { get; internal set; }

        public static ThisRibbonCollection Ribbons { get; internal set; }
    }

    public class ThisRibbonCollection
    {
        public Quadalor_Menu Quadalor_Menu { get; } = new Quadalor_Menu();
    }
}
