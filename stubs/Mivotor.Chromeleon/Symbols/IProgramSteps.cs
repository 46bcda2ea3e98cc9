// Stand-in for the host kit's IProgramSteps: the steps of a program, counted.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Symbols
{
    public interface IProgramSteps : IEnumerable<IProgramStep>
    {
        int Count { get; }
    }
}
