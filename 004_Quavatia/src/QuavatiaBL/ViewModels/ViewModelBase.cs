/*
 * Base for view models that raise PropertyChanged; OnPropertyChanged defaults the name to the
 * calling member through CallerMemberName, so setters can call it without arguments.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Extensions;

namespace Quavatia
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
