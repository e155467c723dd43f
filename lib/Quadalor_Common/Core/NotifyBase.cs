/*
 * Base for bindable models: raises PropertyChanged with the name that a setter passes in.
 */
using System.ComponentModel;

namespace Quadalor_Common.Core
{
    public class NotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscriber the call is skipped.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
