using System;
using System.Diagnostics;
using System.IO;

namespace Updater
{
    static class Program
    {
        static void Main()
        {
            foreach (Process app in Process.GetProcessesByName("ValraTo"))
            {
                app.WaitForExit();
            }

            string installer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValraToSetup.exe");
            if (File.Exists(installer))
            {
                Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
            }
        }
    }
}
