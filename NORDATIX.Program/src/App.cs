/*
 * Holds program-wide static state: the current CAD type and its context object, a mock flag, and
 * callbacks for registering one or many changes, signalling changed input and reacting after a
 * node runs. Any code in the assembly can set or read these.
 */
using NORDATIX.API.Common;
using NORDATIX.Program.Models.Changes;
using NORDATIX.Program.ViewModels.Nodes;

using System;
using System.Collections.Generic;

namespace NORDATIX.Program
{
    internal class App
    {
        internal const string APP_VERSION  = "2.9.3";
        internal const string DIRECT_FOLDER= "net6.0";

        /// <summary>
        /// Both StartViewWindow constructors set CADType, but only the Revit overload sets
        /// CADContext.
        /// </summary>
        internal static CADType     CADType             { get; set; }
        internal static object      CADContext          { get; set; }
        internal static bool        IsMock              { get; set; }
        internal static Action<ChangeBase>                              RegisterChangeAction  { get; set; }
        internal static Action<IEnumerable<ChangeBase>>                 RegisterChangeActions { get; set; }
        internal static Action                                          ShowInputChanged      { get; set; }
        internal static Action<NodeItemViewModelBase>                   AfterExecutedNode     { get; set; }
        /// <summary>
        /// Starts as null until something assigns a console.
        /// </summary>
        internal static INVPConsole                                     ConsoleView           { get; set; } = null;
    }
}
