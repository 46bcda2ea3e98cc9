using Xunit;

// The pages are WinForms controls: one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FractionCollection.Components.Tests
{
    public class JobTests
    {
    }
}
