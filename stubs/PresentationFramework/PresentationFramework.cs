// Stand-in for WPF's PresentationFramework, which Mono lacks. The code compiles against the .NET
// Framework assembly; under Mono this one is loaded instead, so that the management console's WPF
// views and the installer's wizard model can load. Nothing is drawn: elements are plain objects
// holding their values, and loading a component's markup creates its named elements.
using System.Collections;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }

        public string Name { get; set; }
    }

    /// <summary>The installer's wizard window; showing it draws nothing.</summary>
    public class Window : Controls.ContentControl
    {
        public void Show()
        {
        }
    }

    public class Application
    {
        /// <summary>
        /// Creates the component's named elements (its element-typed fields still empty); the
        /// markup's layout and event hookups are not read.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (typeof(UIElement).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(component) == null)
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            }
        }
    }
}

namespace System.Windows.Interop
{
    /// <summary>A window's native handle: there is none here.</summary>
    public sealed class WindowInteropHelper
    {
        public WindowInteropHelper(Window window)
        {
        }

        public IntPtr Handle
        {
            get { return IntPtr.Zero; }
        }
    }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Documents;
    using System.Windows.Media;

    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl
    {
    }

    public class Label : ContentControl
    {
    }

    public class Button : Primitives.ButtonBase
    {
    }

    public class RadioButton : Primitives.ToggleButton
    {
    }

    public class GroupBox : ContentControl
    {
    }

    public class Panel : FrameworkElement
    {
    }

    public class StackPanel : Panel
    {
    }

    public class DockPanel : Panel
    {
    }

    public class ItemsControl : Control
    {
    }

    public class ListBox : Primitives.Selector
    {
    }

    public class Expander : ContentControl
    {
    }

    public class TextBlock : FrameworkElement
    {
        public TextBlock()
        {
        }

        public TextBlock(Inline inline)
        {
            Inline = inline;
        }

        public Inline Inline { get; }

        public string Text { get; set; }

        public TextWrapping TextWrapping { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class PasswordBox : Control
    {
        private string _password = "";

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                PasswordChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        public event RoutedEventHandler PasswordChanged;
    }

    public class ListView : ListBox
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
    }

    public class ToggleButton : ButtonBase
    {
    }

    public class Selector : ItemsControl
    {
    }

    public class Popup : FrameworkElement
    {
    }
}

namespace System.Windows.Documents
{
    public abstract class Inline
    {
    }

    public class Run : Inline
    {
        public Run(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    public class Hyperlink : Inline
    {
        public Hyperlink(Inline childInline)
        {
            Inline = childInline;
        }

        public Inline Inline { get; }

        public event RoutedEventHandler Click;

        /// <summary>What a click on the link does.</summary>
        public void DoClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }
}
