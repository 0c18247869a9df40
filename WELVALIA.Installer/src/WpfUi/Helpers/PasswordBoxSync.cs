using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WELVALIA.Installer.Shared;

namespace WELVALIA.Installer.WpfUi.Helpers
{
    /// <summary>
    /// PasswordBox.Password can't be bound: what the user types is copied to the view model's
    /// property, and the property is shown in the box when the view gets its view model and
    /// whenever the view model announces a change through ConfigChanged (a new config, or
    /// passwords cleared); listen joins a listener to the view model's ConfigChanged.
    /// </summary>
    internal static class PasswordBoxSync
    {
        public static void Bind<TViewModel>(FrameworkElement view, PasswordBox box, Func<TViewModel, string> get, Action<TViewModel, string> set,
            Action<TViewModel, Action<Dictionary<ConfigEntry, string>>> listen)
            where TViewModel : class
        {
            box.PasswordChanged += (sender, e) =>
            {
                var vm = view.DataContext as TViewModel;
                if (vm != null && get(vm) != box.Password)
                {
                    set(vm, box.Password);
                }
            };

            Action<Dictionary<ConfigEntry, string>> show = config =>
            {
                var vm = view.DataContext as TViewModel;
                if (vm != null && box.Password != get(vm))
                {
                    box.Password = get(vm);
                }
            };
            view.DataContextChanged += (sender, e) =>
            {
                var newViewModel = e.NewValue as TViewModel;
                if (newViewModel != null)
                {
                    listen(newViewModel, show);
                }
                show(null);
            };
        }
    }
}
