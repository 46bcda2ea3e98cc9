// Stand-in for the host kit's messages of a method transfer page (V2 method transfer).
using Mivotor.Chromeleon.DDK.V2.Driver;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodTransfer
{
    public interface IMethodTransferMessages
    {
        void AddMessage(AuditLevel level, string text);
        void Clear();
    }
}
