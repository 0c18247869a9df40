using System.Windows.Threading;

namespace WELVALIA.Installer.WpfUi
{
    /// <summary>
    /// Holds the dispatcher of the wizard's UI thread, so engine callbacks arriving on other
    /// threads can post work to it.
    /// </summary>
    public static class UiThreadHelper
    {
        public static Dispatcher Dispatcher { get; private set; }

        public static void SetDispatcher(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }
    }
}
