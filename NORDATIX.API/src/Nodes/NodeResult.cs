/*
 * A NodeControl whose Value is set at construction, with an IsEnd flag and text that lists
 * sequence elements one per line.
 */
using System.Collections;

namespace NORDATIX.API.Nodes;

public class NodeResult : NodeControl
{
    public bool IsEnd { get; }

    public NodeResult(object result, bool isEnd = false)
    {
        Value = result;
        IsEnd = isEnd;
    }


    public override string ToString()
    {
        // Only sequences of reference types match IEnumerable<object>; a string or a List<int>
        // falls through to Value.ToString().
        if (Value is IEnumerable<object> enumerable)
        {
            string result = "";
            foreach (var value in enumerable)
            {
                result += $"{value}\n";
            }     
            return result;
        }
        
        return Value?.ToString();
    }
}
