/*
 * Internal hook that runs an action through Raise and exposes command data as object.
 */
namespace NORDATIX.API.Nodes
{
    internal interface IRevitContext
    {
        void Raise(Action transactionAction);

        public object ExternalCommandData { get; }
    }
}
