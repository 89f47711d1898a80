/*
 * Base for bindable objects: a property keeps its value in a field and sets it through
 * SetProperty. SetProperty stores the value and raises PropertyChanged with the caller's name, but
 * only when the value really changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace MIROVIA.MVVM
{
    /// <summary>Raises PropertyChanged for the view models; IsLoading and LoadingText drive the busy indicator.</summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isLoading;
        public virtual bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        private string _loadingText;
        public string LoadingText
        {
            get => _loadingText;
            set => SetProperty(ref _loadingText, value);
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses default equality: setting an equal value returns false and raises nothing.
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            // Raised after storing, so handlers read the new value.
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// For () =&gt; Name the member name is used. A body that is not a member access gives
        /// null, which by the INotifyPropertyChanged convention means all properties changed.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
            => RaisePropertyChanged((propertyExpression.Body as MemberExpression)?.Member.Name);
    }
}
