using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NORDATIX.API.Common;
using NORDATIX.API.Nodes;
using NORDATIX.Program.Services;
using NORDATIX.Program.Views;
using System;

namespace NORDATIX.Revit
{
    /// <summary>
    /// Revit's external command StartNORDATIX, and the context through which graph runs change the
    /// active document.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class StartNORDATIX : IExternalCommand, IExternalEventHandler, IRevitContext
    {
        private ExternalCommandData _commandData;
        private ExternalEvent _externalEvent;
        private Action _transactionAction;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                _commandData = commandData;
                // Revit lets an external event be created only while a command runs.
                _externalEvent = ExternalEvent.Create(this);
                // Show, not ShowDialog: Revit runs the external event only after this command has returned.
                new StartViewWindow(CADType.Revit, this, null, null).Show();
                return Result.Succeeded;
            }
            catch (Exception e)
            {
                CommonViewService.ShowMessage(e.Message);
                return Result.Failed;
            }
        }

        object IRevitContext.ExternalCommandData => _commandData;

        void IRevitContext.Raise(Action transactionAction)
        {
            _transactionAction = transactionAction;
            _externalEvent.Raise();
        }

        /// <summary>
        /// Runs the raised action inside one transaction on the active document.
        /// </summary>
        public void Execute(UIApplication app)
        {
            var transaction = new Transaction(app.ActiveUIDocument.Document, "NORDATIX");
            transaction.Start();
            _transactionAction();
            transaction.Commit();
        }

        public string GetName() => "NORDATIX";
    }
}
