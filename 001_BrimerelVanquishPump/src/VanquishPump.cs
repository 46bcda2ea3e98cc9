/*
 * Each concrete subclass picks a pump variant and the name of an embedded default configuration,
 * and the base constructor hands both, with the subclass's DriverID, to a single
 * VanquishPump_Driver it keeps. The configuration and all the host calls shown here (port setup,
 * init, connect, disconnect, exit, send/receive and port revocation) go straight to that driver.
 * No state is kept here beyond that driver.
 */
using System.IO;
using System.Reflection;
using Mivotor.Chromeleon.DDK;

namespace Brimerel.Vanquish.Pump
{
    /// <summary>
    /// The class the host creates for a Vanquish pump: one per pump type (the IDs the configuration plug-in writes),
    /// each forwarding to the shared driver body with its type and its default configuration.
    /// </summary>
    public abstract class VanquishPump : IDriver, IPortProvidingDriver, IPortUsingDriver, IDriverSendReceive
    {
        private readonly VanquishPump_Driver m_commonDriverClass;

        protected VanquishPump(PumpModelVariantEnums pumpType, string defaultConfigurationName)
        {
            // GetType() is the concrete subclass, so VanquishBinaryPump passes
            // "Brimerel.Vanquish.BinaryPump". With inherit false, only an attribute on that class
            // itself counts, and the ID is null when it has none.
            m_commonDriverClass = new VanquishPump_Driver(this, DefaultConfiguration(defaultConfigurationName), pumpType,
                GetType().GetCustomAttribute<DriverIDAttribute>(false)?.ID);
        }

        /// <summary>The part's default configuration of a pump type, embedded as DefaultConfiguration.NAME.xml.</summary>
        internal static string DefaultConfiguration(string name)
        {
            // The name becomes part of the resource path, e.g. "DualPump" gives
            // "Brimerel.Vanquish.Pump.DefaultConfiguration.DualPump.xml". When no such resource
            // exists the stream is null, and the StreamReader constructor throws
            // ArgumentNullException.
            using (Stream stream = typeof(VanquishPump).Assembly.GetManifestResourceStream("Brimerel.Vanquish.Pump.DefaultConfiguration." + name + ".xml"))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// The driver holds the configuration text, so getting it returns whatever was last set or
        /// loaded there.
        /// </summary>
        public string Configuration
        {
            get { return m_commonDriverClass.Configuration; }
            set { m_commonDriverClass.Configuration = value; }
        }

        public void InitPorts(IDDK ddk)
        {
            m_commonDriverClass.InitPorts(ddk);
        }

        public void Init(IDDK ddk)
        {
            m_commonDriverClass.Init(ddk);
        }

        public void Connect()
        {
            m_commonDriverClass.Connect();
        }

        public void Disconnect()
        {
            m_commonDriverClass.Disconnect();
        }

        public void Exit()
        {
            m_commonDriverClass.Exit();
        }

        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            m_commonDriverClass.OnSendReceive(cmDDK, inputString, out outputString);
        }

        public void OnRevoked(IPort_User port)
        {
            m_commonDriverClass.OnRevoked(port);
        }
    }

    [DriverID("Brimerel.Vanquish.IsocraticPump")]
    public class VanquishIsocraticPump : VanquishPump
    {
        public VanquishIsocraticPump() : base(PumpModelVariantEnums.Isocratic, "IsocraticPump") { }
    }

    [DriverID("Brimerel.Vanquish.QuaternaryPump")]
    public class VanquishQuaternaryPump : VanquishPump
    {
        public VanquishQuaternaryPump() : base(PumpModelVariantEnums.LPG, "QuaternaryPump") { }
    }

    [DriverID("Brimerel.Vanquish.BinaryPump")]
    public class VanquishBinaryPump : VanquishPump
    {
        public VanquishBinaryPump() : base(PumpModelVariantEnums.HPG, "BinaryPump") { }
    }

    [DriverID("Brimerel.Vanquish.DualPump")]
    public class VanquishDualPump : VanquishPump
    {
        public VanquishDualPump() : base(PumpModelVariantEnums.DGP, "DualPump") { }
    }
}
