/*
 * The startup handler waits 1.5 seconds, then shows the start window modally with CADType.None.
 */
using NORDATIX.API.Common;
using NORDATIX.Program.Views;
using System.Threading.Tasks;
using System.Windows;

namespace NORDATIX.Core.Program.App;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
  private async void Application_Startup(object sender, StartupEventArgs e)
  {
          // Awaiting the delay leaves the UI thread free.
          await Task.Delay(1500);
          var startWindow = new StartViewWindow(CADType.None);
          // ShowDialog returns only after the start window closes.
          startWindow.ShowDialog();
  }
}
