// Stand-in for the old synchronous Apache Thrift C# library (not served): the set type of
// Thrift.Collections, which the generated files import.
using System.Collections.Generic;

namespace Thrift.Collections
{
    /// <summary>The collection a Thrift set field is held in.</summary>
    public class THashSet<T> : HashSet<T>
    {
    }
}
