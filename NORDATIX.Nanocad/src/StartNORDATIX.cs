/*
 * Registers two commands with the Multicad runtime: one opens the start window modally for the
 * nanoCAD host, and the other opens a web page. Both catch any exception and show its message
 * rather than letting it reach the host.
 */
using Multicad;
using Multicad.Runtime;
using NORDATIX.API.Common;
using NORDATIX.Program.Services;
using NORDATIX.Program.Views;
using System;
using System.Diagnostics;
using System.Windows;

namespace NORDATIX.Nanocad
{
    [ContainsCommands]
    public class StartNORDATIX
    {
        [CommandMethod(Constants.NANOCAD_START_NORDATIX, CommandFlags.NoCheck | CommandFlags.NoPrefix)]
        public void Execute()
        {
            try 
            {
                // ShowDialog blocks the command until the window closes.
                new StartViewWindow(CADType.Nanocad, null, null).ShowDialog();
            }
            catch (Exception e)
            {
                CommonViewService.ShowMessage(e.Message);
            }
        }

        [CommandMethod(Constants.NANOCAD_ABOUT_NORDATIX, CommandFlags.NoCheck | CommandFlags.NoPrefix)]
        public void OpenAbout()
        {
            try
            {
                // UseShellExecute hands the address to the system's default handler, because a URL
                // cannot be started as an executable.
                Process.Start(new ProcessStartInfo("https://vendor-site.example/") { UseShellExecute = true });
            }
            catch (Exception e)
            {
                CommonViewService.ShowMessage(e.Message);
            }
        }
    }
}
