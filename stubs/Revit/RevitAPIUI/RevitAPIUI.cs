// Stand-in for Revit's API assembly RevitAPIUI: only the types and members that NORDATIX.Revit
// uses, with Revit's names and values. Revit supplies the real assembly when it loads the add-in.
// Here an external event runs its handler at once, on one application with one open document.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0
    }

    public class ExternalCommandData
    {
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class UIDocument
    {
        public Document Document { get; } = new Document();
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; } = new UIDocument();
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted = 0
    }

    public class ExternalEvent
    {
        private readonly IExternalEventHandler _handler;
        private readonly UIApplication _application = new UIApplication();

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        /// <summary>
        /// Revit queues the handler and runs it once the current command has returned; here it runs at once.
        /// </summary>
        public ExternalEventRequest Raise()
        {
            _handler.Execute(_application);
            return ExternalEventRequest.Accepted;
        }
    }
}
