using System;
using System.Collections.Generic;

namespace NORDATIX.Program
{
	/// <summary>
	/// Process-wide state shared by the editor windows; StartViewWindow sets CADType and, with a
	/// Revit context, CADContext before any project view model is created.
	/// </summary>
	internal class App
	{
		internal const string APP_VERSION = "2.9.3";
		internal const string DIRECT_FOLDER = "framework4.8";
		internal static NORDATIX.API.Common.CADType CADType { get; set; }
		internal static object CADContext { get; set; } = null;
		internal static bool IsMock { get; set; } = false;
		internal static Action<Program.Models.Changes.ChangeBase> RegisterChangeAction { get; set; }
		internal static Action<IEnumerable<Program.Models.Changes.ChangeBase>> RegisterChangeActions { get; set; }
		internal static Action ShowInputChanged { get; set; }
		internal static Action<ViewModels.Nodes.NodeItemViewModelBase> AfterExecutedNode { get; set; }
		internal static API.Common.INVPConsole ConsoleView { get; set; } = null;
	}
}
