// Stand-in for WPF's WindowsFormsIntegration, which Mono lacks. The code compiles against the .NET
// Framework assembly; under Mono this one is loaded instead. The host is an empty WinForms control
// holding its WPF child, which is not drawn.
using System.Collections.Generic;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
        public ElementHost()
        {
            PropertyMap = new PropertyMap();
        }

        public UIElement Child { get; set; }

        public PropertyMap PropertyMap { get; }
    }

    public delegate void PropertyTranslator(object host, string propertyName, object value);

    /// <summary>The translators of the host's properties; nothing is translated to the child.</summary>
    public class PropertyMap
    {
        private readonly Dictionary<string, PropertyTranslator> _translators = new Dictionary<string, PropertyTranslator>();

        public PropertyTranslator this[string propertyName]
        {
            get { return _translators.TryGetValue(propertyName, out var translator) ? translator : null; }
            set { _translators[propertyName] = value; }
        }
    }
}
