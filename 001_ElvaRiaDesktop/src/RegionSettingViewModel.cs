/*
 * Keeps a region choice and whether the region UI is visible, raising PropertyChanged by property
 * name only when an assigned value actually differs from the stored one.
 */
using System.ComponentModel;
using System.Windows;

namespace ElvaRia.Desktop
{
    class RegionSettingViewModel : INotifyPropertyChanged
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
        /// Starts as Visibility.Visible, so assigning Visible on a fresh instance raises nothing.
        /// </summary>
        public Visibility RegionVisibility
        {
            get { return regionVisibility; }
            set
            {
                if (regionVisibility != value)
                {
                    regionVisibility = value;
                    OnPropertyChanged("RegionVisibility");
                }
            }
        }
        Visibility regionVisibility;
        /// <summary>
        /// Starts null. Because null and "" compare unequal, clearing a selection to an empty
        /// string still notifies.
        /// </summary>
        public string SelectedRegion
        {
            get { return selectedRegion; }
            set
            {
                if (selectedRegion != value)
                {
                    selectedRegion = value;
                    OnPropertyChanged("SelectedRegion");
                }
            }
        }
        string selectedRegion;
    }
}
