/*
 * Tracks whether the settings view is open and the text shown as a version, raising
 * PropertyChanged only when a newly assigned value differs from the current one.
 */
using System.ComponentModel;
using System.Windows;

namespace ElvaRia.Desktop
{
    class SettingViewModel : INotifyPropertyChanged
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
        /// Starts false, so only opening (true) notifies first; toggling back and forth raises once
        /// per change.
        /// </summary>
        public bool ViewOpened
        {
            get { return viewOpened; }
            set
            {
                if (viewOpened != value)
                {
                    viewOpened = value;
                    OnPropertyChanged("ViewOpened");
                }
            }
        }
        bool viewOpened;

        /// <summary>
        /// Starts null. The text is stored verbatim with no formatting.
        /// </summary>
        public string VersionDisplay
        {
            get { return versionDisplay; }
            set
            {
                if (versionDisplay != value)
                {
                    versionDisplay = value;
                    OnPropertyChanged("VersionDisplay");
                }
            }
        }
        string versionDisplay;
    }
}
