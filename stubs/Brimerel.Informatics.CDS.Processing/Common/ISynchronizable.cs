// Stand-in for Brimerel.Informatics.CDS.Processing.Common.ISynchronizable (maker's library): an object
// that hands out the lock its users take.
namespace Brimerel.Informatics.CDS.Processing.Common
{
    public interface ISynchronizable
    {
        object GetSyncObject();
    }
}
