// Stand-in for the host kit's sampler side: named int values, and the entries of a batch as a list.
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Symbols
{
    public interface INamedInt
    {
        string Name { get; }
        int Value { get; }
    }

    public interface INamedIntList : IEnumerable<INamedInt>
    {
        int Count { get; }
        INamedInt this[int index] { get; }
        /// <summary>The named value with this value, or null.</summary>
        INamedInt Find(int value);
    }

    public interface IBatchEntryPreflightList : IList<IBatchEntryPreflight>
    {
    }

}
