/*
 * Runs the installer's unique-SSO custom action with a given custom action data string and checks
 * its result and what it leaves on disk. A valid https URL returns Success, and a
 * SettingController built afterwards reports that URL as the default SSO URL with SSO enabled and
 * the unique access point set. An empty URL returns NotExecuted and an ftp URL returns Failure,
 * and in both cases no unique settings file exists. Each test runs inside TestServices, so nothing
 * it writes outlives the test.
 */
using System;
using System.IO;
using ElvaRia.Desktop.Controllers;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace ElvaRia.Desktop.Tests
{
    /// <summary>
    /// The installer action, run by the Windows Installer host stand-in through a real DTF session
    /// (libmsi.so reads the session's properties from the environment).
    /// </summary>
    public class InstallerActionTests
    {
        static ActionResult Run(string customActionData)
        {
            return WindowsInstallerHost.Program.RunCreateUniqueSsoAccess(customActionData);
        }

        /// <summary>
        /// Joins the ProgramFilesX86 special folder with the application's folder and file names;
        /// the two negative tests check that nothing exists at exactly this path.
        /// </summary>
        static string UniqueSettingsFile()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), FileNames.DIR_NAME, FileNames.SETTINGS_UNIQUE_FILE_NAME);
        }

        [Fact]
        public void TheActionWritesTheUniqueSettingsThatTheDesktopReads()
        {
            using (var test = new TestServices())
            {
                Assert.Equal(ActionResult.Success, Run("UniqueSsoUrl=https://sso.example.edu/login?school=7"));

                // Initialize comes after the action, so the SettingController is created and loads
                // its settings only once the action has written its file.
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
