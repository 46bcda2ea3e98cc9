// Stand-in for the host kit's IDDK: what the host hands a driver in Init to build its symbols (Kit.Ddk implements it).
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.DDK
{
    public interface IDDK
    {
        IDevice CreateDevice(string name, string helpText);
        IChannel CreateChannel(string name, string helpText, ITypeDouble signalType);
        ITypeString CreateString(int maxLength);
        ITypeInt CreateInt(int lowerLimit, int upperLimit);
        ITypeDouble CreateDouble(double lowerLimit, double upperLimit, int precision);
        /// <summary>The driver tells the host that its instrument is no longer connected.</summary>
        void Disconnect();
        /// <summary>Raised for a Disconnect line of a program while it is checked.</summary>
        event CommandEventHandler OnPreflightDisconnect;
    }
}
