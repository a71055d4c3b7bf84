/*
 * Base for bindable view models: RaisePropertyChanged fires PropertyChanged with the caller's
 * member name when none is given.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NORDATIX.Program.View3D.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
