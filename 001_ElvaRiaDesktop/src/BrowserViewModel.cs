/*
 * Holds the browser view's bindable state: which named view is shown, the address, whether script
 * errors are hidden and the JavaScript handler object. Every setter compares the new value with
 * the stored one and raises PropertyChanged, with the property's name as a string, only on a
 * change. A misspelled name in one of those strings would leave bindings stale without any error.
 */
using System.ComponentModel;
using ElvaRia.Desktop.Controllers;

namespace ElvaRia.Desktop
{
    /// <summary>
    /// Browser view state: the view shown ("BrowserView" or "BrowserBlankView") and the address it
    /// shows.
    /// </summary>
    class BrowserViewModel : INotifyPropertyChanged
    {

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so that an unsubscribe between the check and the call cannot cause
            // a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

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

        public bool HideScriptErrors
        {
            get { return hideScriptErrors; }
            set
            {
                if (hideScriptErrors != value)
                {
                    hideScriptErrors = value;
                    OnPropertyChanged("HideScriptErrors");
                }
            }
        }
        bool hideScriptErrors;

        public WebBrowserJavaScriptController JavaScriptHandler
        {
            get { return javaScriptHandler; }
            set
            {
                // Handlers are compared by reference, so assigning a different instance notifies
                // bindings even if it behaves the same.
                if (javaScriptHandler != value)
                {
                    javaScriptHandler = value;
                    OnPropertyChanged("JavaScriptHandler");
                }
            }
        }
        WebBrowserJavaScriptController javaScriptHandler;

        public string Url
        {
            get { return url; }
            set
            {
                if (url != value)
                {
                    url = value;
                    OnPropertyChanged("Url");
                }
            }
        }
        string url;
    }
}
