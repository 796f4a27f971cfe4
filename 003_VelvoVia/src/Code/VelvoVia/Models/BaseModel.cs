/*
 * Setters call Set, which skips a value that object.Equals finds equal to the stored one (so null
 * to null raises nothing), stores any other and raises PropertyChanged with the name of the
 * property in the lambda.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace VelvoVia
{
    /// <summary>
    /// Base of the app's models: notifies bound views of property changes.
    /// </summary>
    public abstract class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void Set<T>(ref T backingStore, T value, Expression<Func<T>> property)
        {
            if (object.Equals(backingStore, value))
                return;

            backingStore = value;
            // The lambda must be a plain member access such as () => Name; any other body fails
            // this cast.
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }
}
