/*
 * Connects the main window to view models taken from the shared service provider once it has
 * loaded, and reacts to window events. Moving or deactivating the window hides the sign-in school
 * list and its search results. When the settings view model reports that ViewOpened has turned
 * false, pending setting changes are applied and the change status is reset, in that order.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRia.Desktop.Controllers;
using MahApps.Metro.Controls;

namespace ElvaRia.Desktop
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var services = UiServiceProvider.Services;

            // If the services are not set up, the window and the settings flyout are left without
            // a data context.
            if (services != null)
            {
                var viewModel = services.GetService<MainWindowViewModel>();
                viewModel.WindowObject = this;
                this.DataContext = viewModel;

                var settingViewModel = services.GetService<SettingViewModel>();
                // This subscription is what lets closing the settings view trigger applying the
                // settings.
                settingViewModel.PropertyChanged += settingViewModel_PropertyChanged;
                this.flyoutSettings.DataContext = settingViewModel;
            }
        }

        private void MetroWindow_Deactivated(object sender, EventArgs e)
        {
            var services = UiServiceProvider.Services;
            var loginViewModel = services.GetService<SignInViewModel>();

            loginViewModel.ShowSchoolList = false;
            loginViewModel.SearchResultVisibility = Visibility.Collapsed;
        }

        private void MetroWindow_LocationChanged(object sender, EventArgs e)
        {
            var services = UiServiceProvider.Services;
            var loginViewModel = services.GetService<SignInViewModel>();

            loginViewModel.ShowSchoolList = false;
            loginViewModel.SearchResultVisibility = Visibility.Collapsed;
        }

        private void settingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ViewOpened")
            {
                var services = UiServiceProvider.Services;
                var settingViewModel = services.GetService<SettingViewModel>();

                // Only the closing transition acts here; a change of ViewOpened to true is
                // ignored.
                if (settingViewModel.ViewOpened == false)
                {
                    var settingController = services.GetService<SettingViewModelController>();
                    if (settingController.IsSettingChanged())
                    {
                        // The change flag is cleared only after the apply has been requested, so a
                        // change is not dropped before it is applied.
                        settingController.RequestApplyingSettings();
                        settingController.ResetSettingChangeStatus();
                    }
                }
            }
        }
    }
}
