/*
 * Implements the IDriver and IDriverSendReceive entry points for the instrument. It keeps the
 * stored configuration as XML-serializable parameters and creates the device in Init. On Connect
 * it compares the configuration the instrument reports with the stored one and fails on any
 * Error-level mismatch. Send/receive requests either send or read a configuration, reusing the
 * driver's device when it matches the request's IP address and demo mode and otherwise using a
 * temporary device. When debug mode is enabled at Init, a dump file next to the assembly receives
 * timestamped lines from DumpWithTime until Exit closes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Drivers.Libraries;
using Brimerel.TriPlus300HS.Configuration;
using Brimerel.TriPlus300HS.Device.Properties;

namespace Brimerel.TriPlus300HS.Device
{
    /// <summary>
    /// The class owns a StreamWriter without implementing IDisposable; Exit is where the dump file
    /// is closed and the device disposed.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    [DriverID("Brimerel.TriPlus300HS")]
    public sealed class TriPlus300HSDriver : IDriver, IDriverSendReceive
    {
        public TriPlus300HSDriver() 
        {
            // Maps fourteen features to an audit level and localized text. Only Barcode and
            // TrayCapacity are warnings; the other twelve are errors that make Connect fail. A
            // reported feature missing from this list is skipped by Connect.
            mConfigurationErrorMessage = new List<ConfigurationMismatchMessage>()
            {
                new ConfigurationMismatchMessage(FeatureToCheck.SerialNumber, AuditLevel.Error, Resources.SerialNumberDoesNotMatch),
                new ConfigurationMismatchMessage(FeatureToCheck.Firmware, AuditLevel.Error, Resources.FirmwareDoesNotMatch),
                new ConfigurationMismatchMessage(FeatureToCheck.ValidFirmware, AuditLevel.Error, Resources.FirmwareIsNotValid),
                new ConfigurationMismatchMessage(FeatureToCheck.CompatibleFirmware, AuditLevel.Error, Resources.FirmwareIsNotCompatible),
                new ConfigurationMismatchMessage(FeatureToCheck.PressureUnit, AuditLevel.Error, Resources.PressureUnitDoesNotMatch),
                new ConfigurationMismatchMessage(FeatureToCheck.SamplerType, AuditLevel.Error, Resources.SamplerTypeDoesNotMatch),
                new ConfigurationMismatchMessage(FeatureToCheck.Barcode, AuditLevel.Warning, Resources.BarcodeDoesNotMatch),
                new ConfigurationMismatchMessage(FeatureToCheck.TrayCapacity, AuditLevel.Warning, Resources.TrayCapacityDoesNotMatch),
                new ConfigurationMismatchMessage(FeatureToCheck.CarrierGasControl, AuditLevel.Error, Resources.CarrierGasControlDoesNotMatch),
                new ConfigurationMismatchMessage(FeatureToCheck.MissingVial_ActionIsValid, AuditLevel.Error, Resources.MissingVialActionIsNotValid),
                new ConfigurationMismatchMessage(FeatureToCheck.LeakTest_ActionIsValid, AuditLevel.Error, Resources.LeakTestActionIsNotValid),
                new ConfigurationMismatchMessage(FeatureToCheck.WrongVialSize_ActionIsValid, AuditLevel.Error, Resources.WrongVialSizeActionIsNotValid),
                new ConfigurationMismatchMessage(FeatureToCheck.ReadyIn_ActionIsValid, AuditLevel.Error, Resources.ReadyInActionIsNotValid),
                new ConfigurationMismatchMessage(FeatureToCheck.StartOut_ActionIsValid, AuditLevel.Error, Resources.StartOutActionIsNotValid),
            };
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private string ConfigurationRequest(SendReceiveRequest request)
        {
            bool errorThrown = false;
            bool deviceUsedForRequest = false;

            request.Arguments.Add("SendReceiveResult", false.ToString(CultureInfo.InvariantCulture));

            ConfigurationParameters configToUse = new ConfigurationParameters();

            if (request.Arguments.ContainsKey("ConfigurationArgument"))
            {
                configToUse.DeserializeFromXml(request.Arguments["ConfigurationArgument"]);

                ITriPlus300HSDevice dev = null;
                try
                {

                    string ipAddress = string.Empty;

                    // The driver's own device is reused only when its stored IP address matches
                    // the requested one, ignoring case, and both have the same demo-mode setting.
                    // Otherwise a temporary device is built from the requested configuration.
                    if (mTriPlus300HSDevice != null)
                    {
                        //get current configuration
                        using (var configurationToCheck = mConfiguration.Lock)
                        {
                            ipAddress = configurationToCheck.Parameters.IPAddress;
                            if (configurationToCheck.Parameters.IsDemoModeActive == configToUse.IsDemoModeActive)
                            {
                                if (string.Compare(ipAddress, configToUse.IPAddress, StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    dev = mTriPlus300HSDevice;
                                }
                            }
                        }
                    }
                    // A temporary device has no driver attached, so its debug messages are not
                    // written to the dump file. deviceUsedForRequest marks it to be disconnected
                    // and disposed below, while the shared device is left connected.
                    if (dev == null)
                    {
                        dev = new TriPlus300HSDevice(new ParametersProvider<ConfigurationParameters>(configToUse));
                        ipAddress = configToUse.IPAddress;
                        deviceUsedForRequest = true;
                    }

                    dev.Connect(ipAddress);

                    if (dev.IsConnected() == false)
                    {
                        request.Arguments.Add("SendReceiveErrorMessage", Resources.UnableToConnectToTriPlus300HS);
                        // Records that an error message has already been added, so the catch block
                        // does not add a second SendReceiveErrorMessage if disposing throws.
                        errorThrown = true;
                        if (deviceUsedForRequest == true)
                        {
                            dev.Dispose();
                        }
                    }
                    else
                    {
                        if (request.Identifier == "SendConfiguration")
                        {
                            dev.SendConfiguration(configToUse);
                        }

                        if (request.Identifier == "RequestConfiguration")
                        {
                            // Fills configToUse with the instrument's configuration, which is
                            // serialized back into ConfigurationArgument at the end.
                            dev.GetConfiguration(configToUse);
                        }
                        

                        request.Arguments["SendReceiveResult"] = true.ToString(CultureInfo.InvariantCulture);

                        if (deviceUsedForRequest == true)
                        {
                            dev.Disconnect();
                            dev.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception text becomes the error message. For a temporary device, a
                    // failed Disconnect is still followed by a Dispose call.
                    if (errorThrown == false)
                    {
                        request.Arguments.Add("SendReceiveErrorMessage", ex.Message);
                    }
                    if (deviceUsedForRequest == true)
                    {
                        try
                        {
                            dev.Disconnect();
                            dev.Dispose();
                        }
                        catch (Exception)
                        {
                            dev.Dispose();
                        }
                    }
                }

                // Written back even after a failure, so the caller receives the configuration
                // either as deserialized or as filled in by the device.
                request.Arguments["ConfigurationArgument"] = configToUse.SerializeToXml();
            }

            return SendReceiveRequestSerializationHelper.Serialize(request);
        }
        #region IInstrumentDriver members

        /// <summary>
        /// Reads and writes the stored parameters as XML under the provider's lock. The device
        /// created in Init shares this same provider.
        /// </summary>
        public string Configuration
        {
            get
            {
                using (var accessor = mConfiguration.Lock)
                {
                    return accessor.Parameters.SerializeToXml();
                }
            }
            set
            {
                using (var accessor = mConfiguration.Lock)
                {
                    accessor.Parameters.DeserializeFromXml(value);
                }
            }
        }

        public void Init(IDDK ddk)
        {
            Init(ddk, new TriPlus300HSDevice(mConfiguration, this));
        }

        /// <summary>
        /// Accepts any device implementation. The symbol table is built before the debug flag is
        /// read, and the lock is released before the dump file is opened.
        /// </summary>
        internal void Init(IDDK ddk, ITriPlus300HSDevice triPlus300HSDevice)
        {
            mTriPlus300HSDevice = triPlus300HSDevice;
            mTriPlus300HSDevice.InitializeSymbolTable(ddk);
            bool debugMode;
            using (ParametersProvider<ConfigurationParameters>.Accessor accessor = mConfiguration.Lock)
            {
                debugMode = accessor.Parameters.EnableDebugMode;
            }

            if (debugMode == true)
            {
                CreateDumpFile();
            }
        }

        public void Connect()
        {
            string ipAddress;
            bool isInDemoMode;
            using (var configurationToCheck = mConfiguration.Lock)
            {
                ipAddress = configurationToCheck.Parameters.IPAddress;
                isInDemoMode = configurationToCheck.Parameters.IsDemoModeActive;
            }
            
            mTriPlus300HSDevice.Connect(ipAddress);

            if (mTriPlus300HSDevice.IsConnected() == true)
            {
                var configurationFromInstrument = new ConfigurationParameters();
                // Besides filling this object, GetConfiguration also pushes the reported tray
                // settings to the symbols handler.
                mTriPlus300HSDevice.GetConfiguration(configurationFromInstrument);

                // Demo mode skips the compatibility check, so any reported configuration is
                // accepted.
                if (isInDemoMode == false)
                {
                    using (var params1 = mConfiguration.Lock)
                    {
                        bool throwException = false;
                        // Every mismatch is logged before anything is decided, so all problems
                        // appear in the audit trail. A single Error-level entry is enough to
                        // disconnect and throw, while warnings alone let the connection stand.
                        foreach (FeatureToCheck featureToCheck in params1.Parameters.CheckConfigurationIsCompatible(configurationFromInstrument))
                        {
                            var message = mConfigurationErrorMessage.Find(elem => elem.FeatureToCheck == featureToCheck);
                            if (message != null)
                            {
                                mTriPlus300HSDevice.LogConfigurationMessage(message.AuditLevel, message.Mesage);
                                if (message.AuditLevel == AuditLevel.Error)
                                {
                                    throwException = true;
                                }
                            }
                        }

                        if (throwException == true)
                        {
                            Disconnect();
                            throw new DriverException(Resources.TheCurrentConfigurationIsNotValid);
                        }
                    }
                }
            }
            else
            {
                // Reached when Connect returned but the device does not report a connection;
                // nothing is disconnected here.
                throw new DriverException(Resources.UnableToConnectToTriPlus300HS);
            }
        }

        public void Disconnect()
        {
            mTriPlus300HSDevice.Disconnect();
        }

        /// <summary>
        /// Disposes the device and clears the reference, so Connect and Disconnect need a new Init
        /// afterwards. A second Exit finds both fields already cleared and does nothing.
        /// </summary>
        public void Exit()
        {
            if (mTriPlus300HSDevice != null)
            {
                mTriPlus300HSDevice.Dispose();
                mTriPlus300HSDevice = null;
            }

            CloseDumpFile();
        }

        #endregion


        /// <summary>
        /// Deserializes the request, processes it in ConfigurationRequest and returns the
        /// serialized result through the out parameter.
        /// </summary>
        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            SendReceiveRequest inputRequest = SendReceiveRequestSerializationHelper.Deserialize(inputString);
            outputString = this.ConfigurationRequest(inputRequest);
        }

        private void CreateDumpFile()
        {
            if (m_DebugFile != null) { return; } //A file is already open, don't open a new one!

            string sDumpFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The file name uses the current culture's short date and time, with ':', '.' and '/'
            // replaced by '_' so the name is valid for the file system; for example, a time of
            // 14:05 becomes 14_05. FileMode.Create overwrites any existing file with the same
            // name.
            string sCreateTime = string.Format(CultureInfo.InvariantCulture, "TriPlus300HS_{0}_{1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
            sCreateTime = sCreateTime.Replace(":", "_");
            sCreateTime = sCreateTime.Replace(".", "_");
            sCreateTime = sCreateTime.Replace("/", "_");
            sCreateTime += ".dmp";

            // Without an assembly folder no file is opened, so m_DebugFile stays null and
            // DumpWithTime writes nothing.
            if (!string.IsNullOrEmpty(sDumpFolder))
            {
                string sDumpAddress = Path.Combine(sDumpFolder, sCreateTime);
                FileStream oFsStream = File.Open(sDumpAddress, FileMode.Create);
                m_DebugFile = new StreamWriter(oFsStream);
                m_DebugFile.WriteLine("======================================================================");
                m_DebugFile.WriteLine("Driver created at " + DateTime.Now.ToString() + " " + DateTime.Now.Millisecond);
                m_DebugFile.WriteLine("");
            }
        }

        private void CloseDumpFile()
        {
            if (m_DebugFile == null) { return; } //File already closed, don't try to close again

            m_DebugFile.Flush();
            m_DebugFile.Close();
            m_DebugFile = null;
        }


        /// <summary>
        /// Synchronized locks on this instance, so lines from concurrent callers are not
        /// interleaved. Each line is the invariant-culture timestamp, a space, the milliseconds, a
        /// tab and then the message. Format placeholders are applied only when args are given, so a
        /// message with braces and no args is written as it stands. Any exception is swallowed, so
        /// a logging failure never reaches the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void DumpWithTime(string line, params object[] args)
        {
            try
            {
                if (m_DebugFile == null)
                {
                    return;
                }
                StringBuilder builder = new StringBuilder();
                var timeStamp = DateTime.Now;
                builder.Append(timeStamp.ToString(CultureInfo.InvariantCulture));
                builder.Append(" ");
                builder.Append(timeStamp.Millisecond.ToString(CultureInfo.InvariantCulture));
                builder.Append("\t");
                if (args.Length > 0)
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, line, args);
                }
                else
                {
                    builder.Append(line);
                }

                m_DebugFile.WriteLine(builder.ToString());
            }
            catch
            {
            }
        }

        private readonly ParametersProvider<ConfigurationParameters> mConfiguration = new ParametersProvider<ConfigurationParameters>();
        /// <summary>
        /// Null until Init and again after Exit; Connect and Disconnect use it without a null
        /// check.
        /// </summary>
        private ITriPlus300HSDevice mTriPlus300HSDevice = null;

        private readonly List<ConfigurationMismatchMessage> mConfigurationErrorMessage;

        /// <summary>
        /// Open only if debug mode was enabled at Init, and only until Exit; null means nothing is
        /// logged.
        /// </summary>
        private StreamWriter m_DebugFile;
    }


    /// <summary>
    /// One immutable entry of the mismatch table: a feature, the audit level Connect logs it with,
    /// and the localized text held in Mesage.
    /// </summary>
    internal class ConfigurationMismatchMessage
    {

        internal FeatureToCheck FeatureToCheck { get; private set; }

        internal AuditLevel AuditLevel { get; private set; }

        internal string Mesage { get; private set; }

        internal ConfigurationMismatchMessage(FeatureToCheck toCheck, AuditLevel level, string localizedMessage)
        {
            FeatureToCheck = toCheck;
            AuditLevel = level;   
            Mesage = localizedMessage;
        }
    }
}
