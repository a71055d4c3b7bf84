using NORDATIX.API;
using NORDATIX.API.Common;
using NORDATIX.API.Nodes;
using NORDATIX.Program.ViewModels;
using System;
using System.Windows;

namespace NORDATIX.Program.Views
{
	public partial class StartViewWindow : Window
	{
		internal StartViewWindow(CADType cad, IRevitContext revitContext,
			Action afterProjectOpened, Action afterProjectClosed)
		{
			InitializeComponent();
			App.CADType = cad;
			// Only this constructor sets CADContext; the other leaves the previous value.
			App.CADContext = revitContext.ExternalCommandData;
			DataContext = new StartViewWindowViewModel(this, revitContext, afterProjectOpened, afterProjectClosed);
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		/// <summary>
		/// Used without a Revit context; CADContext is not touched.
		/// </summary>
		internal StartViewWindow(CADType cad,
			Action afterProjectOpened = null, Action afterProjectClosed = null)
		{
			InitializeComponent();
			App.CADType = cad;
			DataContext = new StartViewWindowViewModel(this, afterProjectOpened, afterProjectClosed);
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}
	}
}
