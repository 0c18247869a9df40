using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WELVALIA.Installer.WpfUi.Helpers
{
    /// <summary>
    /// PasswordBox.Password can't be bound: what the user types is copied to the view model's
    /// property, and the property is shown in the box when the view gets its view model and
    /// whenever the view model announces a change (a new config, or passwords cleared).
    /// </summary>
    internal static class PasswordBoxSync
    {
        public static void Bind<TViewModel>(FrameworkElement view, PasswordBox box, Func<TViewModel, string> get, Action<TViewModel, string> set)
            where TViewModel : class, INotifyPropertyChanged
        {
            box.PasswordChanged += (sender, e) =>
            {
                var vm = view.DataContext as TViewModel;
                if (vm != null && get(vm) != box.Password)
                {
                    set(vm, box.Password);
                }
            };

            PropertyChangedEventHandler show = (sender, e) =>
            {
                var vm = view.DataContext as TViewModel;
                if (vm != null && box.Password != get(vm))
                {
                    box.Password = get(vm);
                }
            };
            view.DataContextChanged += (sender, e) =>
            {
                var oldViewModel = e.OldValue as TViewModel;
                if (oldViewModel != null)
                {
                    oldViewModel.PropertyChanged -= show;
                }
                var newViewModel = e.NewValue as TViewModel;
                if (newViewModel != null)
                {
                    newViewModel.PropertyChanged += show;
                }
                show(view, null);
            };
        }
    }
}
