// Stand-in for the maker's view-model base (outside code that can't be had), written from its
// callers: properties that tell bindings when they change.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SketchmanStudio
{
    public class ObservableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged for the calling property when it changed.
        /// </summary>
        protected bool setProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
