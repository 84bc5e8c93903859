/*
 * Hosts the settings tabs. The constructor builds the XAML controls, then gives the view and its
 * account, SSO and region tabs their own view models from the shared service provider. When the
 * content control loads, the selection moves to the first visible tab.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRia.Desktop.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView
    {
        #region Constructors

        public SettingsView()
        {
            // Must run first, because the tab fields used in binding are created here.
            InitializeComponent();

            BindDataContext();
        }

        #endregion

        #region Event Handlers

        private void MetroContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            SelectFirstVisibleItem();
        }

        #endregion

        #region Methods

        private void BindDataContext()
        {
            var serviceProvider = UiServiceProvider.Services;
            // Without a provider, the view and its tabs keep no data context.
            if (serviceProvider == null)
            {
                return;
            }

            this.DataContext = serviceProvider.GetService<SettingViewModel>();
            this.tabItemAccount.DataContext = serviceProvider.GetService<AccountSettingViewModel>();
            this.tabItemSso.DataContext = serviceProvider.GetService<SsoSettingViewModel>();
            this.tabItemRegion.DataContext = serviceProvider.GetService<RegionSettingViewModel>();
        }

        private void SelectFirstVisibleItem()
        {
            // Cast throws if any item is not a TabItem.
            var firstVisibleItem = this.tabSettings.Items.Cast<TabItem>().FirstOrDefault(i => i.Visibility == Visibility.Visible);
            if (firstVisibleItem != null)
            {
                if (this.tabSettings.SelectedIndex < 0)
                {
                    this.tabSettings.SelectedIndex = this.tabSettings.Items.IndexOf(firstVisibleItem);
                }
                else
                {
                    var selectedItem = (TabItem)this.tabSettings.Items[this.tabSettings.SelectedIndex];
                    // Any other selection is replaced. For example, with index 2 selected and tab
                    // 0 visible, the selection becomes 0.
                    if (selectedItem != firstVisibleItem)
                    {
                        this.tabSettings.SelectedIndex = this.tabSettings.Items.IndexOf(firstVisibleItem);
                    }
                }
            }
            else
            {
                // When every tab is hidden, -1 clears the selection.
                this.tabSettings.SelectedIndex = -1;
            }
        }

        #endregion
    }
}
