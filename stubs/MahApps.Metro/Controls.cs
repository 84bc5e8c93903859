// Stand-in for the MahApps.Metro control library (not served by the package registry): only the
// controls and members that ElvaRia.Desktop uses, with plain WPF looks from Themes/Generic.xaml.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window that shows its right window commands at the top right and its flyouts over its content.
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty RightWindowCommandsProperty = Register<WindowCommands>("RightWindowCommands", null);
        public static readonly DependencyProperty FlyoutsProperty = Register<FlyoutsControl>("Flyouts", null);
        public static readonly DependencyProperty ShowTitleBarProperty = Register<bool>("ShowTitleBar", true);
        public static readonly DependencyProperty ShowMinButtonProperty = Register<bool>("ShowMinButton", true);
        public static readonly DependencyProperty ShowMaxRestoreButtonProperty = Register<bool>("ShowMaxRestoreButton", true);
        public static readonly DependencyProperty ShowCloseButtonProperty = Register<bool>("ShowCloseButton", true);
        public static readonly DependencyProperty UseNoneWindowStyleProperty = Register<bool>("UseNoneWindowStyle", false);
        public static readonly DependencyProperty IgnoreTaskbarOnMaximizeProperty = Register<bool>("IgnoreTaskbarOnMaximize", false);

        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        static DependencyProperty Register<T>(string name, object defaultValue)
        {
            return DependencyProperty.Register(name, typeof(T), typeof(MetroWindow), new PropertyMetadata(defaultValue));
        }

        public WindowCommands RightWindowCommands
        {
            get { return (WindowCommands)GetValue(RightWindowCommandsProperty); }
            set { SetValue(RightWindowCommandsProperty, value); }
        }

        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }

        public bool ShowTitleBar
        {
            get { return (bool)GetValue(ShowTitleBarProperty); }
            set { SetValue(ShowTitleBarProperty, value); }
        }

        public bool ShowMinButton
        {
            get { return (bool)GetValue(ShowMinButtonProperty); }
            set { SetValue(ShowMinButtonProperty, value); }
        }

        public bool ShowMaxRestoreButton
        {
            get { return (bool)GetValue(ShowMaxRestoreButtonProperty); }
            set { SetValue(ShowMaxRestoreButtonProperty, value); }
        }

        public bool ShowCloseButton
        {
            get { return (bool)GetValue(ShowCloseButtonProperty); }
            set { SetValue(ShowCloseButtonProperty, value); }
        }

        public bool UseNoneWindowStyle
        {
            get { return (bool)GetValue(UseNoneWindowStyleProperty); }
            set { SetValue(UseNoneWindowStyleProperty, value); }
        }

        public bool IgnoreTaskbarOnMaximize
        {
            get { return (bool)GetValue(IgnoreTaskbarOnMaximizeProperty); }
            set { SetValue(IgnoreTaskbarOnMaximizeProperty, value); }
        }
    }

    /// <summary>
    /// The buttons shown in a row in the window's title area.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
        static WindowCommands()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowCommands), new FrameworkPropertyMetadata(typeof(WindowCommands)));
        }
    }

    /// <summary>
    /// Holds the window's flyouts, laid over each other.
    /// </summary>
    public class FlyoutsControl : ItemsControl
    {
        static FlyoutsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlyoutsControl), new FrameworkPropertyMetadata(typeof(FlyoutsControl)));
        }
    }

    /// <summary>
    /// A panel that shows its content only while IsOpen.
    /// </summary>
    public class Flyout : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(Flyout), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
    }

    public class MetroContentControl : ContentControl
    {
    }

    /// <summary>
    /// An on/off switch, shown as a check box.
    /// </summary>
    public class ToggleSwitch : CheckBox
    {
    }

    /// <summary>
    /// A busy indicator, shown as an indeterminate progress bar while IsActive.
    /// </summary>
    public class ProgressRing : ProgressBar
    {
        /// <summary>
        /// In this stub IsActive starts false, binds one-way by default and only toggles
        /// IsIndeterminate on a ProgressBar. In MahApps.Metro, ProgressRing derives from Control
        /// and IsActive defaults to true and binds two-way, so a ring with IsActive unset spins
        /// there but not here.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(false, (o, e) => ((ProgressRing)o).IsIndeterminate = (bool)e.NewValue));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }
}
