/*
 * Base for view models. RaisePropertyChanged raises PropertyChanged for a name that defaults to
 * the calling member's name through CallerMemberName.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NORDATIX.Program.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName]string prop = "")
        {
            // The handler is copied to a local first, so an unsubscribe between the check and the
            // call can't leave it null.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(prop));
        }
    }
}
