/*
 * Base for the view models. OnPropertyChanged raises PropertyChanged with the given name and does
 * nothing when no view is listening.
 */
using System.ComponentModel;

namespace RalroRex.ViewModels.Base
{
    public class MVVMBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
