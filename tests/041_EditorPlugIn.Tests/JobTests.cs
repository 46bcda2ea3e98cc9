using System;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Hosting;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.Brimerel.GenericMSDriver.EditorPlugIn;
using Mivotor.DDK.V2.Brimerel.GenericMSDriver.EditorPlugIn.Properties;
using Xunit;

namespace GenericMSDriver.EditorPlugIn.Tests
{
    /// <summary>
    /// The MS page hosts WPF (an ElementHost field), which Mono cannot load: of issue 36's jobs the
    /// plug-in's registration runs here, as the editor verb starts it; the page's jobs are followed
    /// through the code (README).
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void HostFindsThePlugInByItsDriverId()
        {
            var instrument = new Symbol("", SymbolType.System, null, default(AuditLevel));
            var device = new Symbol("MS", SymbolType.Device, instrument, default(AuditLevel)) { DriverId = "Brimerel.MassSpectrometer" };
            var session = new EditorSession(device, typeof(PlugIn).Assembly);
            Assert.IsType<PlugIn>(session.PlugIn);
            Assert.Equal("MS Settings", Resources.PageCaptionMSSettings);
            if (Type.GetType("Mono.Runtime") != null)
                Assert.Contains("m_wpfControlHost", Assert.Throws<TypeLoadException>(() => session.Open()).Message);
        }
    }
}
