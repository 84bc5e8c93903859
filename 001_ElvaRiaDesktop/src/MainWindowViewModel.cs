/*
 * Holds window-level display state for the main window: brush, resize and window modes, title-bar
 * and caption-button flags, position, size, a command-panel visibility and a command. Every
 * notifying property follows one pattern. It compares the incoming value with its backing field,
 * stores it only when it differs, and then raises PropertyChanged with the property's own name
 * through OnPropertyChanged. InFullScreenMode and WindowObject are plain auto-properties and never
 * raise the event. No property validates or reacts to another, so keeping combinations consistent
 * is left to whoever sets them.
 */
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElvaRia.Desktop
{
    class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Copying the event delegate into a local before the null check means the delegate that is
        /// invoked is the one that was tested, so an unsubscribe landing between the check and the
        /// call cannot turn it into a null call.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            // With no subscribers the event field is null and a property change is simply stored
            // without any notification.
            if (handler != null)
            {
                // The name passed in must match the property name exactly, or listeners that
                // filter by name will not refresh.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Brush does not overload equality, so the comparison below is by reference: assigning a
        /// new brush of the same colour still raises the event.
        /// </summary>
        public Brush BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                // Assigning the value already held is a no-op. For example, setting a blue brush
                // twice raises PropertyChanged once.
                if (backgroundColor != value)
                {
                    backgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }
        Brush backgroundColor;
        /// <summary>
        /// The field starts at the enum's zero value, NoResize, so assigning NoResize to a fresh
        /// instance raises nothing.
        /// </summary>
        public ResizeMode ResizeMode
        {
            get { return resizeMode; }
            set
            {
                if (resizeMode != value)
                {
                    resizeMode = value;
                    OnPropertyChanged("ResizeMode");
                }
            }
        }
        ResizeMode resizeMode;

        /// <summary>
        /// String comparison is by value, but null and an empty string differ: changing null to ""
        /// raises the event.
        /// </summary>
        public string CurrentViewName
        {
            get { return currentViewName; }
            set
            {
                if (currentViewName != value)
                {
                    currentViewName = value;
                    OnPropertyChanged("CurrentViewName");
                }
            }
        }
        string currentViewName;

        /// <summary>
        /// Starts as WindowState.Normal; assigning Normal first raises no notification.
        /// </summary>
        public WindowState WindowState
        {
            get { return windowState; }
            set
            {
                if (windowState != value)
                {
                    windowState = value;
                    OnPropertyChanged("WindowState");
                }
            }
        }
        WindowState windowState;
        /// <summary>
        /// Starts as WindowStyle.None. Its setter does not touch UseNoneWindowStyle or
        /// ShowTitleBar, so the three can be set to disagreeing values.
        /// </summary>
        public WindowStyle WindowStyle
        {
            get { return windowStyle; }
            set
            {
                if (windowStyle != value)
                {
                    windowStyle = value;
                    OnPropertyChanged("WindowStyle");
                }
            }
        }
        WindowStyle windowStyle;
        public bool UseNoneWindowStyle
        {
            get { return useNoneWindowStyle; }
            set
            {
                if (useNoneWindowStyle != value)
                {
                    useNoneWindowStyle = value;
                    OnPropertyChanged("UseNoneWindowStyle");
                }
            }
        }
        bool useNoneWindowStyle;
        /// <summary>
        /// All the boolean flags here start false, so a first assignment of false is silent and
        /// only true produces a notification.
        /// </summary>
        public bool ShowTitleBar
        {
            get { return showTitleBar; }
            set
            {
                if (showTitleBar != value)
                {
                    showTitleBar = value;
                    OnPropertyChanged("ShowTitleBar");
                }
            }
        }
        bool showTitleBar;
        public bool IgnoreTaskbarOnMaximize
        {
            get { return ignoreTaskbarOnMaximize; }
            set
            {
                if (ignoreTaskbarOnMaximize != value)
                {
                    ignoreTaskbarOnMaximize = value;
                    OnPropertyChanged("IgnoreTaskbarOnMaximize");
                }
            }
        }
        bool ignoreTaskbarOnMaximize;
        public bool ShowMinButton
        {
            get { return showMinButton; }
            set
            {
                if (showMinButton != value)
                {
                    showMinButton = value;
                    OnPropertyChanged("ShowMinButton");
                }
            }
        }
        bool showMinButton;
        public bool ShowMaxRestoreButton
        {
            get { return showMaxRestoreButton; }
            set
            {
                if (showMaxRestoreButton != value)
                {
                    showMaxRestoreButton = value;
                    OnPropertyChanged("ShowMaxRestoreButton");
                }
            }
        }
        bool showMaxRestoreButton;
        public bool ShowCloseButton
        {
            get { return showCloseButton; }
            set
            {
                if (showCloseButton != value)
                {
                    showCloseButton = value;
                    OnPropertyChanged("ShowCloseButton");
                }
            }
        }
        bool showCloseButton;
        /// <summary>
        /// Position and size are stored as given with no range check, so negative or zero values
        /// pass through unchanged.
        /// </summary>
        public int WindowXPosition
        {
            get { return windowXPosition; }
            set
            {
                if (windowXPosition != value)
                {
                    windowXPosition = value;
                    OnPropertyChanged("WindowXPosition");
                }
            }
        }
        int windowXPosition;

        public int WindowYPosition
        {
            get { return windowYPosition; }
            set
            {
                if (windowYPosition != value)
                {
                    windowYPosition = value;
                    OnPropertyChanged("WindowYPosition");
                }
            }

        }
        int windowYPosition;

        /// <summary>
        /// Width and height start at 0 until assigned.
        /// </summary>
        public int WindowWidth
        {
            get { return windowWidth; }
            set
            {
                if (windowWidth != value)
                {
                    windowWidth = value;
                    OnPropertyChanged("WindowWidth");
                }
            }
        }
        int windowWidth;

        public int WindowHeight
        {
            get { return windowHeight; }
            set
            {
                if (windowHeight != value)
                {
                    windowHeight = value;
                    OnPropertyChanged("WindowHeight");
                }
            }
        }
        int windowHeight;

        /// <summary>
        /// Auto-property without notification: listeners are not told when this flag changes.
        /// </summary>
        public bool InFullScreenMode { get; set; }

        /// <summary>
        /// Typed as object and not notifying; whatever is stored here is held by reference as-is.
        /// </summary>
        public object WindowObject { get; set; }

        /// <summary>
        /// Starts as Visibility.Visible, the enum's zero value, so a fresh instance reports the
        /// panel as shown.
        /// </summary>
        public Visibility RightCommandPanelVisibility
        {
            get { return rightCommandPanelVisibility; }
            set
            {
                if (rightCommandPanelVisibility != value)
                {
                    rightCommandPanelVisibility = value;
                    OnPropertyChanged("RightCommandPanelVisibility");
                }
            }
        }
        Visibility rightCommandPanelVisibility;

        /// <summary>
        /// Comparison is by reference. The getter returns null until a command is assigned, and
        /// assigning a different instance raises the event even if it behaves the same.
        /// </summary>
        public ICommand ToggleSettingViewCommand
        {
            get { return toggleSettingViewCommand; }
            set
                {
                if (toggleSettingViewCommand != value)
                {
                    toggleSettingViewCommand = value;
                    OnPropertyChanged("ToggleSettingViewCommand");
                }
            }
        }
        ICommand toggleSettingViewCommand;
    }
}
