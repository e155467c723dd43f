/*
 * Holds whether activation is already done, and exposes the page's host as Window.
 */
using Quadalor_Styles.Views.Presentations.Windows;
using TortaZa.Views.Presentations.Page.Offlines;

namespace TortaZa.ViewModels.Presentations.Page.Offlines
{
    /// <summary>
    /// The page of the offline (DVD) activation.
    /// </summary>
    public class DvdActivationViewModel : PageViewModel<DvdActivationView>
    {
        public DvdActivationViewModel(bool isActivated)
        {
            IsActivated = isActivated;
        }

        public bool IsActivated { get; }

        public BaseWindow Window
        {
            // Window reads and writes the same Host, so setting it changes the page's host.
            get => Host;
            set => Host = value;
        }
    }
}
