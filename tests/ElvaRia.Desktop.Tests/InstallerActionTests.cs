using System;
using System.IO;
using ElvaRia.Desktop.Controllers;
using ElvaRia.Desktop.InstallerActions;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace ElvaRia.Desktop.Tests
{
    /// <summary>
    /// The installer action, through a real DTF session on the Windows Installer stand-in
    /// (libmsi.so reads the session's properties from the environment).
    /// </summary>
    public class InstallerActionTests
    {
        static ActionResult Run(string customActionData)
        {
            Environment.SetEnvironmentVariable("CustomActionData", customActionData);
            using (var session = Session.FromHandle(new IntPtr(1), false))
            {
                return CustomActions.CreateUniqueSsoAccess(session);
            }
        }

        static string UniqueSettingsFile()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"ElvaRia\ElvaRia.Desktop\", "settings.unique.xml");
        }

        [Fact]
        public void TheActionWritesTheUniqueSettingsThatTheDesktopReads()
        {
            using (var test = new TestServices())
            {
                Assert.Equal(ActionResult.Success, Run("UniqueSsoUrl=https://sso.example.edu/login?school=7"));

                test.Initialize();
                var settings = test.Get<SettingController>();
                Assert.True(settings.GetDefaultSsoEnabledStatus());
                Assert.Equal("https://sso.example.edu/login?school=7", settings.GetDefaultSsoUrl());
                Assert.True(settings.GetDefaultSsoUrlUniqueAccessPointStatus());
            }
        }

        [Fact]
        public void AnEmptyUrlIsNotExecutedAndWritesNothing()
        {
            using (new TestServices())
            {
                Assert.Equal(ActionResult.NotExecuted, Run("UniqueSsoUrl="));
                Assert.False(File.Exists(UniqueSettingsFile()));
            }
        }

        [Fact]
        public void AnFtpUrlFails()
        {
            using (new TestServices())
            {
                Assert.Equal(ActionResult.Failure, Run("UniqueSsoUrl=ftp://sso.example.edu/login"));
                Assert.False(File.Exists(UniqueSettingsFile()));
            }
        }
    }
}
