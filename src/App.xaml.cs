using Microsoft.Win32;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

namespace ValraTo
{
    public partial class App : Application
    {
        private const string WindowsVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private AppCoordinator coordinator;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Log.PurgeOldLines();
            coordinator = new AppCoordinator();
            coordinator.Start();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            coordinator.Exit();
        }

        public static string GetVersionString()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return version.Major + "." + version.Minor + "." + version.Build;
        }

        public static string getWindowsEdition()
        {
            return (string)Registry.GetValue(WindowsVersionKey, "ProductName", "");
        }

        public static int getWindowsMajorVersion()
        {
            //// Environment.OSVersion says 6.2 on Windows 10 and 11 to programs without a manifest
            object major = Registry.GetValue(WindowsVersionKey, "CurrentMajorVersionNumber", null);
            return major != null ? (int)major : Environment.OSVersion.Version.Major;
        }

        public static bool isARM64()
        {
            return RuntimeInformation.OSArchitecture == Architecture.Arm64;
        }

        public static bool is64bits()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
