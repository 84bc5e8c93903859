using System;
using System.ComponentModel.Design;
using System.Windows.Input;

namespace ElvaRia.Desktop.Controllers.Commands
{
  /// <summary>
  /// Opens the settings view when it is closed and closes it when it is open.
  /// </summary>
  class ToggleSettingViewCommand : ICommand, IServiceProvider
  {
    private ServiceContainer services;

    public ToggleSettingViewCommand(IServiceProvider parentProvider)
    {
      this.services = new ServiceContainer(parentProvider);
    }

    object IServiceProvider.GetService(Type serviceType)
    {
      return this.services.GetService(serviceType);
    }

    /// <summary>
    /// The command can always run, so this event is never raised.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      add { }
      remove { }
    }

    public bool CanExecute(object parameter)
    {
      return true;
    }

    public void Execute(object parameter)
    {
      SettingViewModel viewModel = this.GetService<SettingViewModel>();
      viewModel.ViewOpened = !viewModel.ViewOpened;
    }
  }
}
