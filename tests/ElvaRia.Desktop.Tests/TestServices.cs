/*
 * Gives each test its own profile and working folder, and a fresh set of controllers. The
 * constructor makes a uniquely named temp folder and points XDG_CONFIG_HOME and the current
 * directory at it. Initialize can be called more than once; each call builds a new
 * ServiceContainer and replaces Services, which is how tests simulate a restart against the same
 * files. WaitForOutcome turns a pair of completion and abort events into a blocking result.
 * Dispose restores the working directory and removes the folder.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Threading;
using ElvaRia.Desktop.Controllers;
using Xunit;

namespace ElvaRia.Desktop.Tests
{
    /// <summary>
    /// A temporary profile and working folder, and the controllers wired as
    /// UiServiceProvider.InitializeServices wires them (its WPF parts left out).
    /// </summary>
    public sealed class TestServices : IDisposable
    {
        /// <summary>
        /// Upper limit for every wait on an asynchronous outcome in these tests; running past it
        /// fails the test instead of hanging.
        /// </summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        readonly string folder;
        readonly string oldDirectory;

        public TestServices()
        {
            // The GUID in "N" format is 32 hex digits with no hyphens, so repeated or parallel
            // runs each get a folder of their own.
            folder = Path.Combine(Path.GetTempPath(), "elvaria-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Under Mono the settings go below XDG_CONFIG_HOME, and the unique settings below the
            // working folder (ProgramFiles is empty there).
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            // The previous directory is kept so that Dispose can switch back to it.
            oldDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
        }

        internal ServiceContainer Services { get; private set; }

        /// <summary>
        /// Initialize must run first, because Services is unset until then.
        /// </summary>
        internal T Get<T>()
        {
            return Services.GetService<T>();
        }

        internal ServiceContainer Initialize()
        {
            var services = new ServiceContainer();
            // Settings are registered and loaded before OnlineSiteManager is created and its
            // culture is initialized, and only after that are the validators and searchers added.
            var settingController = new SettingController(services);
            services.AddService(typeof(SettingController), settingController);
            settingController.InitializeSettings();
            var onlineSiteManager = new OnlineSiteManager(services);
            services.AddService(typeof(OnlineSiteManager), onlineSiteManager);
            onlineSiteManager.InitializeCultureInfo();
            services.AddService(typeof(UrlValidator), new UrlValidator(services));
            services.AddService(typeof(SsoUrlValidator), new SsoUrlValidator(services));
            services.AddService(typeof(SsoUrlRetriever), new SsoUrlRetriever(services));
            services.AddService(typeof(WebBrowserViewUrlSearcher), new WebBrowserViewUrlSearcher(services));
            services.AddService(typeof(SchoolSearcher), new SchoolSearcher(services));
            services.AddService(typeof(SignInViewSsoUrlValidator), new SignInViewSsoUrlValidator(services));
            services.AddService(typeof(SettingViewModel), new SettingViewModel() { ViewOpened = false });
            // Services is assigned only after every registration, so Get never sees a container
            // this call has only partly filled.
            Services = services;
            return services;
        }

        /// <summary>
        /// Waits for one of two events and tells which came, with its arguments.
        /// </summary>
        internal static Tuple<bool, T> WaitForOutcome<T>(Action<EventHandler<T>, EventHandler<T>> subscribe, Action start)
        {
            // The handlers are attached before start runs, so an event raised during start is
            // still caught. If both events fire, the later one overwrites outcome. The event's
            // Wait makes the value written by the handler's thread visible here.
            var done = new ManualResetEventSlim();
            Tuple<bool, T> outcome = null;
            subscribe(
                (s, e) => { outcome = Tuple.Create(true, e); done.Set(); },
                (s, e) => { outcome = Tuple.Create(false, e); done.Set(); });
            start();
            Assert.True(done.Wait(Timeout), "No outcome was reported.");
            return outcome;
        }

        public void Dispose()
        {
            // The working directory is moved out of the folder before deleting it, since a folder
            // that is still the current directory may fail to delete.
            Environment.CurrentDirectory = oldDirectory;
            try
            {
                // If an IOException occurs, for example from a file that is still open, the folder
                // is left behind and the test does not fail.
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
