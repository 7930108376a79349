/*
 * Given an array path, yields the integer sequence used to walk it.
 */
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers
{
    public interface IArrayIterator
    {
        IEnumerable<int> Array(string path);
    }
}
