/*
 * Holds the display state of a sign-in screen: panel visibilities, enable flags for the sign-in
 * actions, an email, a selected school's name and link, search results with a selected index, and
 * an error message. Every property stores a value and raises PropertyChanged with its own name,
 * but only when the new value differs from the field. No property changes another, so related
 * pairs such as a message and its visibility, or the result list and selected index, must be
 * updated together by the caller. The constructor only presets the selection index.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace ElvaRia.Desktop
{
    class SignInViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Reading the event into a local first means the invoked delegate is exactly the one
        /// checked for null, so a concurrent unsubscribe cannot cause a null invocation.
        /// </summary>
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
        /// Every Visibility field here starts at Visible, the enum's zero value, so on a fresh
        /// instance all panels report as shown until something sets Hidden or Collapsed.
        /// </summary>
        public Visibility OnlineLogInPanelVisibility
        {
            get { return onlineLogInPanelVisibility; }
            set
            {
                if (onlineLogInPanelVisibility != value)
                {
                    onlineLogInPanelVisibility = value;
                    OnPropertyChanged("OnlineLogInPanelVisibility");
                }
            }
        }
        Visibility onlineLogInPanelVisibility;

        public Visibility OnlineSsoConjunctionPanelVisibility
        {
            get { return onlineSsoConjunctionPanelVisibility; }
            set
            {
                if (onlineSsoConjunctionPanelVisibility != value)
                {
                    onlineSsoConjunctionPanelVisibility = value;
                    OnPropertyChanged("OnlineSsoConjunctionPanelVisibility");
                }
            }
        }
        Visibility onlineSsoConjunctionPanelVisibility;

        /// <summary>
        /// Enable flags start false, so the action controls report disabled until set to true.
        /// </summary>
        public bool SignInOnlineActionControlEnableStatus
        {
            get { return signInOnlineActionControlEnableStatus; }
            set
            {
                if (signInOnlineActionControlEnableStatus != value)
                {
                    signInOnlineActionControlEnableStatus = value;
                    OnPropertyChanged("SignInOnlineActionControlEnableStatus");
                }
            }
        }
        bool signInOnlineActionControlEnableStatus;

        public Visibility SsoLoginInputDisplayPanelVisibility
        {
            get { return ssoLoginInputDisplayPanelVisibility; }
            set
            {
                if (ssoLoginInputDisplayPanelVisibility != value)
                {
                    ssoLoginInputDisplayPanelVisibility = value;
                    OnPropertyChanged("SsoLoginInputDisplayPanelVisibility");
                }
            }
        }
        Visibility ssoLoginInputDisplayPanelVisibility;

        public Visibility SsoLoginEmailPanelVisibility
        {
            get { return ssoLoginEmailPanelVisibility; }
            set
            {
                if (ssoLoginEmailPanelVisibility != value)
                {
                    ssoLoginEmailPanelVisibility = value;
                    OnPropertyChanged("SsoLoginEmailPanelVisibility");
                }
            }
        }
        Visibility ssoLoginEmailPanelVisibility;

        /// <summary>
        /// Stored without any format or emptiness check; null and "" count as different values.
        /// </summary>
        public string SsoLoginEmail
        {
            get { return ssoLoginEmail; }
            set
            {
                if (ssoLoginEmail != value)
                {
                    ssoLoginEmail = value;
                    OnPropertyChanged("SsoLoginEmail");
                }
            }
        }
        string ssoLoginEmail;

        public Visibility SelectedSchoolPanelVisibility
        {
            get { return selectedSchoolPanelVisibility; }
            set
            {
                if (selectedSchoolPanelVisibility != value)
                {
                    selectedSchoolPanelVisibility = value;
                    OnPropertyChanged("SelectedSchoolPanelVisibility");
                }
            }
        }
        Visibility selectedSchoolPanelVisibility;

        /// <summary>
        /// Name and link are independent fields; setting one leaves the other as it was, so a stale
        /// link can outlive a changed name.
        /// </summary>
        public string SelectedSchoolName
        {
            get { return selectedSchoolName; }
            set
            {
                if (selectedSchoolName != value)
                {
                    selectedSchoolName = value;
                    OnPropertyChanged("SelectedSchoolName");
                }
            }
        }
        string selectedSchoolName;

        public string SelectedSchoolSsoUrl
        {
            get { return selectedSchoolSsoUrl; }
            set
            {
                if (selectedSchoolSsoUrl != value)
                {
                    selectedSchoolSsoUrl = value;
                    OnPropertyChanged("SelectedSchoolSsoUrl");
                }
            }
        }
        string selectedSchoolSsoUrl;

        public Visibility ClearSelectedSchoolControlVisibility
        {
            get { return clearSelectedSchoolControlVisibility; }
            set
            {
                if (clearSelectedSchoolControlVisibility != value)
                {
                    clearSelectedSchoolControlVisibility = value;
                    OnPropertyChanged("ClearSelectedSchoolControlVisibility");
                }
            }
        }
        Visibility clearSelectedSchoolControlVisibility;

        /// <summary>
        /// The in-progress and result panel visibilities are separate, so showing both at once is
        /// possible unless callers switch them together.
        /// </summary>
        public Visibility SearchInProgressPanelVisibility
        {
            get { return searchInProgressPanelVisibility; }
            set
            {
                if (searchInProgressPanelVisibility != value)
                {
                    searchInProgressPanelVisibility = value;
                    OnPropertyChanged("SearchInProgressPanelVisibility");
                }
            }
        }
        Visibility searchInProgressPanelVisibility;

        public Visibility SearchResultPanelVisibility
        {
            get { return searchResultPanelVisibility; }
            set
            {
                if (searchResultPanelVisibility != value)
                {
                    searchResultPanelVisibility = value;
                    OnPropertyChanged("SearchResultPanelVisibility");
                }
            }
        }
        Visibility searchResultPanelVisibility;

        /// <summary>
        /// The summary text and SearchResultSummaryVisibility are independent; setting text does
        /// not show it.
        /// </summary>
        public string SearchResultSummary
        {
            get { return searchResultSummary; }
            set
            {
                if (searchResultSummary != value)
                {
                    searchResultSummary = value;
                    OnPropertyChanged("SearchResultSummary");
                }
            }
        }
        string searchResultSummary;

        public Visibility SearchResultSummaryVisibility
        {
            get { return searchResultSummaryVisibility; }
            set
            {
                if (searchResultSummaryVisibility != value)
                {
                    searchResultSummaryVisibility = value;
                    OnPropertyChanged("SearchResultSummaryVisibility");
                }
            }
        }
        Visibility searchResultSummaryVisibility;

        /// <summary>
        /// Holds -1 from the constructor, meaning no item selected. Nothing checks it against the
        /// size of SearchResultSchoolNames, so an index past the end is kept.
        /// </summary>
        public int SearchResultSelectedSchoolIndex
        {
            get { return searchResultSelectedSchoolIndex; }
            set
            {
                if (searchResultSelectedSchoolIndex != value)
                {
                    searchResultSelectedSchoolIndex = value;
                    OnPropertyChanged("SearchResultSelectedSchoolIndex");
                }
            }
        }
        int searchResultSelectedSchoolIndex;

        public Visibility SearchResultVisibility
        {
            get { return searchResultVisibility; }
            set
            {
                if (searchResultVisibility != value)
                {
                    searchResultVisibility = value;
                    OnPropertyChanged("SearchResultVisibility");
                }
            }
        }
        Visibility searchResultVisibility;

        /// <summary>
        /// Lists compare by reference. Assigning a new list with identical items raises the event,
        /// while adding to or removing from the current list in place raises nothing.
        /// </summary>
        public List<string> SearchResultSchoolNames
        {
            get { return searchResultSchoolNames; }
            set
            {
                if (searchResultSchoolNames != value)
                {
                    searchResultSchoolNames = value;
                    OnPropertyChanged("SearchResultSchoolNames");
                }
            }
        }
        List<string> searchResultSchoolNames;

        /// <summary>
        /// Starts false. It is not linked to SearchResultVisibility or SearchResultPanelVisibility.
        /// </summary>
        public bool ShowSchoolList
        {
            get { return showSchoolList; }
            set
            {
                if (showSchoolList != value)
                {
                    showSchoolList = value;
                    OnPropertyChanged("ShowSchoolList");
                }
            }
        }
        bool showSchoolList;

        /// <summary>
        /// Starts null until a title is assigned.
        /// </summary>
        public string SignInSsoActionControlTitle
        {
            get { return signInSsoActionControlTitle; }
            set
            {
                if (signInSsoActionControlTitle != value)
                {
                    signInSsoActionControlTitle = value;
                    OnPropertyChanged("SignInSsoActionControlTitle");
                }
            }
        }
        string signInSsoActionControlTitle;

        public bool SignInSsoActionControlEnableStatus
        {
            get { return signInSsoActionControlEnableStatus; }
            set
            {
                if (signInSsoActionControlEnableStatus != value)
                {
                    signInSsoActionControlEnableStatus = value;
                    OnPropertyChanged("SignInSsoActionControlEnableStatus");
                }
            }
        }
        bool signInSsoActionControlEnableStatus;

        public Visibility SignInSsoActionInProgressIndicatorVisibility
        {
            get { return signInSsoActionInProgressIndicatorVisibility; }
            set
            {
                if (signInSsoActionInProgressIndicatorVisibility != value)
                {
                    signInSsoActionInProgressIndicatorVisibility = value;
                    OnPropertyChanged("SignInSsoActionInProgressIndicatorVisibility");
                }
            }
        }
        Visibility signInSsoActionInProgressIndicatorVisibility;

        /// <summary>
        /// Setting a message does not make it visible; SignInErrorMessageVisibility must be set
        /// separately, and it starts as Visible.
        /// </summary>
        public string SignInErrorMessage
        {
            get { return signInErrorMessage; }
            set
            {
                if (signInErrorMessage != value)
                {
                    signInErrorMessage = value;
                    OnPropertyChanged("SignInErrorMessage");
                }
            }
        }
        string signInErrorMessage;

        public Visibility SignInErrorMessageVisibility
        {
            get { return signInErrorMessageVisibility; }
            set
            {
                if (signInErrorMessageVisibility != value)
                {
                    signInErrorMessageVisibility = value;
                    OnPropertyChanged("SignInErrorMessageVisibility");
                }
            }
        }
        Visibility signInErrorMessageVisibility;

        /// <summary>
        /// Only the index needs a non-default start, because 0 would point at the first result.
        /// </summary>
        public SignInViewModel()
        {
            // Written to the field directly, so no PropertyChanged is raised during construction;
            // a later assignment of -1 is also silent since the value is unchanged.
            searchResultSelectedSchoolIndex = -1;
        }
    }
}
