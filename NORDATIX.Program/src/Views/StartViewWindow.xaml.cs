/*
 * Start window whose two constructors store the CAD type in App and attach a
 * StartViewWindowViewModel that receives the window and the project opened and closed callbacks.
 * App.CADType is assigned before the view model is built, so it is already current when the view
 * model is constructed. Only the Revit overload also stores the command data in App.CADContext.
 */
using NORDATIX.API.Common;
using NORDATIX.API.Nodes;
using NORDATIX.Program.ViewModels;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Panel = System.Windows.Controls.Panel;
using TextBox = System.Windows.Controls.TextBox;

namespace NORDATIX.Program.Views
{
    /// <summary>
    /// Логика взаимодействия для StartViewWindow.xaml
    /// </summary>

    public partial class StartViewWindow : Window
    {
        internal StartViewWindow(CADType cad, IRevitContext revitContext, Action afterProjectOpened, Action afterProjectClosed)
        {
            InitializeComponent();

            App.CADType     = cad;
            App.CADContext  = revitContext.ExternalCommandData;
            DataContext     = new StartViewWindowViewModel(this, revitContext, afterProjectOpened, afterProjectClosed);
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// App.CADContext is not touched here, so it keeps any earlier value; both callbacks may be
        /// null.
        /// </summary>
        internal StartViewWindow(CADType cad, Action afterProjectOpened = null, Action afterProjectClosed = null)
        {
            InitializeComponent();

            App.CADType     = cad;
            DataContext     = new StartViewWindowViewModel(this, afterProjectOpened, afterProjectClosed);
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
