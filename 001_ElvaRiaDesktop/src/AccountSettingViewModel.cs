/*
 * Holds the account setting's e-mail address and the visibility of its panel as bindable
 * properties. Each setter stores the value and raises PropertyChanged with the property's name
 * only when the new value differs, so assigning the same value again notifies no one.
 */
using System.ComponentModel;
using System.Windows;

namespace ElvaRia.Desktop
{
    /// <summary>
    /// Account setting state: the e-mail address used to find the user's SSO URL.
    /// </summary>
    class AccountSettingViewModel : INotifyPropertyChanged
    {

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a listener that unsubscribes between the
            // null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public Visibility AccountVisibility
        {
            get { return accountVisibility; }
            set
            {
                if (accountVisibility != value)
                {
                    accountVisibility = value;
                    OnPropertyChanged("AccountVisibility");
                }
            }
        }
        Visibility accountVisibility;

        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                if (emailAddress != value)
                {
                    emailAddress = value;
                    OnPropertyChanged("EmailAddress");
                }
            }
        }
        string emailAddress;
    }
}
