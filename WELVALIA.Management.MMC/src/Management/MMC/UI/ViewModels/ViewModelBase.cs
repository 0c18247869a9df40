/*
 * Base for the view models: raises PropertyChanged by name, by lambda or for all properties, and
 * offers a compare-then-set helper. Derived setters call these methods, and nothing is raised when
 * no handler is attached.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void NotifyAll()
        {
            // A null property name tells bindings that every property changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        protected virtual void Notify<T>(Expression<Func<T>> expression)
        {
            // Only a lambda whose body is a member access, such as () => Name, yields a name;
            // anything else throws.
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("Expression contains no Member", nameof(expression));
            }

            Notify(memberExpression.Member.Name);
        }

        protected virtual bool UpdateAndNotify<T>(ref T field, T value, Expression<Func<T>> expression)
        {
            // Uses object.Equals, so an equal value leaves the field alone, raises nothing and
            // returns false.
            if (Equals(value, field))
            {
                return false;
            }

            field = value;
            Notify(expression);

            return true;
        }
        
        protected void RaiseEvent(EventHandler ev, EventArgs args = null)
        {
            if (ev != null)
            {
                // Null args are replaced with a fresh EventArgs.
                ev(this, args ?? new EventArgs());
            }
        }
    }
}
