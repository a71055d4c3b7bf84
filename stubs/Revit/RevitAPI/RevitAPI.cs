// Stand-in for Revit's API assembly RevitAPI: only the types and members that NORDATIX.Revit uses,
// with Revit's names and values. Revit supplies the real assembly when it loads the add-in.
using System;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual = 1
    }

    /// <summary>
    /// Tells Revit how an external command uses transactions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class Document
    {
    }

    public class ElementSet
    {
    }

    public enum TransactionStatus
    {
        Started = 1,
        Committed = 3
    }

    /// <summary>
    /// A named change to a document; here it only starts and commits.
    /// </summary>
    public class Transaction
    {
        public Transaction(Document document, string name)
        {
        }

        public TransactionStatus Start() => TransactionStatus.Started;

        public TransactionStatus Commit() => TransactionStatus.Committed;
    }
}
