using System;
using System.ComponentModel;

namespace Export.ViewModel
{
    /// <summary>
    /// Base of the view models (and of the location tree rows): property change notification and
    /// disposal. Dispose runs OnDispose, which subclasses override to release what they hold.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public virtual string DisplayName { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected internal void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
