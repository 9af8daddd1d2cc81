using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Foundation.Core
{
    /// <summary>
    /// Base class for objects that raise PropertyChanged. OnPropertyChanged comes from
    /// ObservableObject; RaisePropertyChanged is the other name the code calls it by.
    /// </summary>
    public abstract class NotifyPropertyChanged : ObservableObject
    {
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            OnPropertyChanged(propertyName);
    }
}
