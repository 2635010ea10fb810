// Replaces the BrimerelFisher UX library's ViewModelBase: property change notice for bindings.
using System.ComponentModel;

namespace BrimerelFisher.UXLibrary.Common
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
