/*
 * Declares an enum naming two events: a ping and a received message.
 */
using System.Xml.Serialization;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Values are implicit, numbered from zero in declaration order, so reordering members changes
    /// them.
    /// </summary>
    public enum EnterpriseServiceEvent
    {
        Pinged,
        ReceivedMessage,
    }
}
