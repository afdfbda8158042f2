/*
 * Gives models an Id and change notification. Each property setter calls SetProperty, which stores
 * a value only when it differs, runs an optional callback and then raises PropertyChanged with the
 * caller's member name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Tasbeeha.Mobile.Models
{
    public class BaseModel : INotifyPropertyChanged
    {
        private string _id;
        public string Id { get => _id; set => SetProperty(ref _id, value); }


        /// <summary>
        /// Returns false and raises nothing when the two values are equal by the type's default
        /// comparer, so setting the same value twice notifies only once. onChanged runs before the
        /// event.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
