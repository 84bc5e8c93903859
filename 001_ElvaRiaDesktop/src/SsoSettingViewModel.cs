/*
 * Holds single sign-on settings state: whether that UI is visible, the URL text, and whether the
 * URL can be edited. Each setter stores the value and raises PropertyChanged with the property
 * name only when it differs from the current field.
 */
using System.ComponentModel;
using System.Windows;

namespace ElvaRia.Desktop
{
    class SsoSettingViewModel : INotifyPropertyChanged
    {

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts as Visibility.Visible, so a fresh instance reports the section as shown and
        /// assigning Visible first is silent.
        /// </summary>
        public Visibility SsoVisibility
        {
            get { return ssoVisibility; }
            set
            {
                if (ssoVisibility != value)
                {
                    ssoVisibility = value;
                    OnPropertyChanged("SsoVisibility");
                }
            }
        }
        Visibility ssoVisibility;

        /// <summary>
        /// Stored as plain text without checks for URL format or emptiness. Starts null, and
        /// changing it to "" notifies.
        /// </summary>
        public string SsoUrl
        {
            get { return ssoUrl; }
            set
            {
                if (ssoUrl != value)
                {
                    ssoUrl = value;
                    OnPropertyChanged("SsoUrl");
                }
            }
        }
        string ssoUrl;

        /// <summary>
        /// Starts false, so editing is off until set. It does not depend on SsoVisibility or on the
        /// URL's contents.
        /// </summary>
        public bool SsoUrlEnabled
        {
            get { return ssoUrlEnabled; }
            set
            {
                if (ssoUrlEnabled != value)
                {
                    ssoUrlEnabled = value;
                    OnPropertyChanged("SsoUrlEnabled");
                }
            }
        }
        bool ssoUrlEnabled;
    }
}
