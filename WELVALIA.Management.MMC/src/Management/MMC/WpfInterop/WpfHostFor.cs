/*
 * Wraps a WPF control in a Windows Forms user control so MMC views and property pages can show it.
 * The control is created inside an ElementHost that fills the host. Changes to the host's
 * BackColor are mirrored onto the WPF control's Background. With the parameterless constructor the
 * host follows its parent's client size; the sized constructors keep the given size.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Color = System.Drawing.Color;
using FormsControl = System.Windows.Forms.Control;
using WpfControl = System.Windows.Controls.Control;


namespace WELVALIA.Management.MMC.WpfInterop
{
    public class WpfHostFor<T> : System.Windows.Forms.UserControl where T : WpfControl, new()
    {
        private T _hostedControl;
        private ElementHost _elementHost;
        private Label _loadingMessage;

        public WpfHostFor()
        {
            InitializeComponent();
            ParentChanged += WpfHostControl_ParentChanged;
        }

        public WpfHostFor(Size size)
        {
            InitializeComponent();
            Size = size;
        }

        public WpfHostFor(int width, int height):this(new Size(width,height))
        {
        }

        public T HostedControl
        {
            get { return _hostedControl; }
        }

        /// <summary>
        /// The BackColor handler is hooked before BackColor is set, so the initial window colour
        /// already reaches the WPF control.
        /// </summary>
        private void InitializeComponent()
        {
            DisplayLoadingMessage();

            _hostedControl = new T();

            _elementHost = new ElementHost
                              {
                              Name = "_elementHost",
                              Location = new Point(0, 0),
                              Dock = DockStyle.Fill,
                              Size = new Size(150, 150),
                              TabIndex = 0,
                              Child = _hostedControl
                              };

            _elementHost.PropertyMap["BackColor"] += OnBackColorChange;
            _elementHost.BackColor = SystemColors.Window;

            Controls.Add(_elementHost);

            RemoveLoadingMessage();
        }

        private void DisplayLoadingMessage()
        {
            _loadingMessage = new Label
                                  {
                                  Location = new Point(5, 5),
                                  AutoSize = true,
                                  Text = "Loading..."
                                  };

            Controls.Add(_loadingMessage);

            Refresh();
        }

        private void RemoveLoadingMessage()
        {
            if (_loadingMessage != null)
            {
                if (Controls.Contains(_loadingMessage))
                {
                    Controls.Remove(_loadingMessage);
                }
                // The label is disposed and nulled, so a second call does nothing.
                _loadingMessage.Dispose();
                _loadingMessage = null;
            }
        }

        /// <summary>
        /// Copies the ARGB channels into a WPF brush; for example opaque red, A=255 R=255 G=0 B=0,
        /// becomes a SolidColorBrush of the same colour.
        /// </summary>
        private void OnBackColorChange(object sender, string propertyName, object value)
        {
            var h = (ElementHost)sender;
            var c = (Color)value;
            var wl = (WpfControl)h.Child;
            var mc = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B));
            wl.Background = mc;
        }

        private void WpfHostControl_ParentChanged(object sender, EventArgs e)
        {
            // Sizes to the new parent at once and then follows its client size changes.
            if (Parent != null)
            {
                Size = Parent.ClientSize;
                Parent.ClientSizeChanged += Parent_ClientSizeChanged;
            }
        }

        private void Parent_ClientSizeChanged(object sender, EventArgs e)
        {
            if (Parent != null)
            {
                Size = Parent.ClientSize;
            }
        }
    }

}
