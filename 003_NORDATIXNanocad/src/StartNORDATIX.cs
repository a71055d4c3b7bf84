using NORDATIX.API.Common;
using NORDATIX.Program.Services;
using NORDATIX.Program.Views;
using Multicad.Runtime;
using Multicad.DatabaseServices;
using System;
using System.Windows;

namespace NORDATIX.Nanocad
{
    [ContainsCommands]
    public class StartNORDATIX
    {
        [CommandMethod("StartNORDATIX", CommandFlags.NoCheck | CommandFlags.NoPrefix)]
        public void Execute()
        {
            try
            {
                // ShowDialog blocks the command until the start window closes.
                var startView = new StartViewWindow(CADType.Nanocad, null, null);
                startView.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user as a message rather than escaping into the CAD
                // host.
                CommonViewService.ShowMessage(ex.Message);
            }
        }
        [CommandMethod("AboutNORDATIX", CommandFlags.NoCheck | CommandFlags.NoPrefix)]
        public void OpenAbout()
        {
            try
            {
                var url = "https://about-page.example/";
                // UseShellExecute makes the shell open the URL with the default browser; without
                // it, Process.Start would try to run the URL as an executable and fail.
                var psi = new System.Diagnostics.ProcessStartInfo(url)
                {
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(psi);
            }
            catch (Exception ex)
            {
                CommonViewService.ShowMessage(ex.Message);
            }
        }
    }
}
