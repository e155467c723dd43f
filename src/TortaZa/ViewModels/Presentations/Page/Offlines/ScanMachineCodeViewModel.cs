/*
 * Holds the machine code to show, and exposes the page's host as Window.
 */
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.Views.Presentations.Page.Offlines;

namespace TortaZa.ViewModels.Presentations.Page.Offlines
{
    /// <summary>
    /// The page that shows the machine code to scan.
    /// </summary>
    public class ScanMachineCodeViewModel : PageViewModel<ScanMachineCodeView>
    {
        public ScanMachineCodeViewModel(string machineCode)
        {
            MachineCode = machineCode;
        }

        public string MachineCode { get; }

        public BaseWindow Window
        {
            // Window reads and writes the same Host, so setting it changes the page's host window.
            get => Host;
            set => Host = value;
        }
    }
}
