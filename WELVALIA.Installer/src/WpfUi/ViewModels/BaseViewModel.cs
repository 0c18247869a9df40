/*
 * Base class for the installer's view models. It raises PropertyChanged for one property, for all
 * properties at once, or only when a field actually changes value, and offers null-safe helpers
 * for raising plain and generic events. Property names come either from a lambda such as () =>
 * Name or from the calling member's name. BaseViewModelEx adds a ProductName that derived pages
 * can use in their text.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void NotifyAll()
        {
            // A null property name tells WPF bindings that every property on the object may have
            // changed.
            this.Notify(null);
        }

        protected void Notify<T>(Expression<Func<T>> expression)
        {
            // The name of the outermost member is used, so () => Name.Length would notify
            // "Length"; a body that is a method call or a constant throws.
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("Expression contains no member", "expression");
            }

            this.Notify(memberExpression.Member.Name);
        }

        protected bool UpdateAndNotify<T>(ref T field, T value, Expression<Func<T>> expression)
        {
            // The static Equals handles null on either side; an unchanged value returns false and
            // raises no notification, e.g. assigning true over true.
            if (Equals(value, field))
            {
                return false;
            }
            field = value;
            this.Notify(expression);
            return true;
        }

        /// <summary>
        /// The same with the caller's property name, for setters that do not name themselves.
        /// </summary>
        protected bool UpdateAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(value, field))
            {
                return false;
            }
            field = value;
            this.Notify(propertyName);
            return true;
        }

        protected void RaiseEvent(EventHandler handler, object sender = null, EventArgs args = null)
        {
            if (handler != null)
            {
                // A missing sender or argument defaults to this view model and a new empty
                // EventArgs.
                handler(sender ?? this, args ?? new EventArgs());
            }
        }

        protected void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs args) where TEventArgs : EventArgs
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }
    }

    public class BaseViewModelEx : BaseViewModel
    {
        private string _productName = "SOLVEREN Secure Authentication";

        public string ProductName
        {
            // Only derived view models can read it, while any caller can set it.
            protected get { return _productName; }
            set
            {
                UpdateAndNotify(ref _productName, value, () => ProductName);
            }
        }
    }
}
