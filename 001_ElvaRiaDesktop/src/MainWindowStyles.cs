using System.Windows.Media;

namespace ElvaRia.Desktop
{
    /// <summary>
    /// Looks of the main window.
    /// </summary>
    static class MainWindowStyles
    {
        public static readonly Brush DEFAULT_BACKGROUND = Brushes.White;
    }
}
