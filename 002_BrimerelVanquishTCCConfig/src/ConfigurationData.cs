namespace Brimerel.Vanquish.TCC.Config
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    using Brimerel.Vanquish.Utils;

    /// <summary>
    /// The configuration data (driver part) of a TCC series driver.
    /// </summary>
    [XmlRoot("Configuration")]
    public class ConfigurationData
    {
        /// <summary>
        /// Number of temperature configurations per module
        /// </summary>
        [XmlIgnore]
        public const int TempCfgPerModule = 4;

        /// <summary>
        /// Initial debug channel count
        /// </summary>
        [XmlIgnore]
        public const int InitialDebugChannelCount = 4;

        /// <summary>
        /// The base version a configuration must have to be accepted
        /// </summary>
        [XmlIgnore]
        public const int BaseVersion = 0;

        /// <summary>
        /// Default configuration version
        /// </summary>
        [XmlIgnore]
        public const int DefaultVersion = 2;

        /// <summary>
        /// Any attributes.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        /// <summary>
        /// Any elements.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] XElements;

        /// <summary>
        /// Gets or sets the device configuration
        /// </summary>
        [XmlElement("Driver")]
        public DriverCfg Driver { get; set; }

        /// <summary>
        /// Deserializes an XML string to ConfigurationData object
        /// </summary>
        /// <param name="configString">The XML string to deserialize</param>
        /// <returns>The deserialized ConfigurationData object, null if the base version does not match</returns>
        public static ConfigurationData Deserialize(string configString)
        {
            // XmlSerializer throws on malformed XML instead of returning null.
            ConfigurationData retVal = XmlSerializerDeserializer.Deserialize<ConfigurationData>(configString);
            if (retVal == null)
            {
                return retVal;
            }

            // Requires the Driver element. A configuration from another base version is rejected,
            // not upgraded.
            if (retVal.Driver.BaseVersion != ConfigurationData.BaseVersion)
            {
                return null;
            }

            // Each case lifts the data from version lv to lv + 1. A stored version of 0 runs case
            // 0 and then case 1 and ends at 2. A stored version at or above DefaultVersion skips
            // the loop and is kept unchanged.
            for (int lv = retVal.Driver.ConfigVersion; lv < ConfigurationData.DefaultVersion; lv++)
            {
                switch (lv)
                {
                    case 0:
                        {
                            //// change from the orphan version (testing version with no configversion attribute)
                            foreach (ConnectionCfg conn in retVal.Driver.Connections)
                            {
                                // Overwrites the model number of every connection.
                                // ProductLineMarker then reads 'H' from it.
                                conn.ModelNo = "VH-C10-A";
                            }

                            break;
                        }

                    case 1:
                        {
                            //// introduced new config values in version 1: valve.UsedAsExtensionValve and valve.MethodTransferKitVolume
                            foreach (ValveCfg valveCfg in retVal.Driver.Valves)
                            {
                                // Same defaults as both ValveCfg constructors, so upgraded valves
                                // match newly created ones.
                                valveCfg.UsedAsExtensionValve = false;
                                valveCfg.MethodTransferKitVolume = 200;
                            }

                            break;
                        }

                    case 2:
                        {
                            break;
                        }
                }

                // Stepping after each case lets the next pass run the following case. Serialize
                // then writes the upgraded number.
                retVal.Driver.ConfigVersion++;
            }

            return retVal;
        }

        /// <summary>
        /// Serialize this configuration to a string
        /// </summary>
        /// <returns>Configuration as string</returns>
        public string Serialize()
        {
            return XmlSerializerDeserializer.Serialize<ConfigurationData>(this);
        }

        /// <summary>
        /// Changes the configuration to reflect the new modulecount
        /// </summary>
        /// <param name="moduleCount">New module count to use</param>
        public void SetConfigModuleCount(int moduleCount)
        {
            // Two preheaters per module, because the other two of the four temperature channels
            // are CC and PCC. The same count sizes the valves (two per module). Columns are twice
            // that, so four.
            int prehCountPerModule = ConfigurationData.TempCfgPerModule - 2;
            int columnCountPerModule = 2 * prehCountPerModule;
            // Always vertical, so columns get Col.L.U-style names and two columns per flow path.
            bool horizontalModule = false;

            // An unchanged count returns at once, and no names are rebuilt.
            if (moduleCount == this.Driver.Connections.Length)
            {
                return;
            }

            // Copy count is the smaller of old and new. Shrinking keeps the leading modules, and
            // growing keeps all old ones.
            int copyCount = this.Driver.Connections.Length;
            if (copyCount > moduleCount)
            {
                copyCount = moduleCount;
            }

            //// create a node for each connection
            ConnectionCfg[] oldConnections = this.Driver.Connections;
            // Every per-module array is replaced. Slots beyond the copied part stay null until the
            // loops below fill them.
            this.Driver.Connections = new ConnectionCfg[moduleCount];
            System.Array.Copy(oldConnections, this.Driver.Connections, copyCount);

            TemperatureModuleCfg[] oldTempModules = this.Driver.TemperatureModules;
            // The arrays hold one block per module in module order. Module m's temperature
            // channels sit at m*4 to m*4+3. For example, 3 modules give 12 channels, 12 columns, 6
            // valves and 12 signals. Old arrays shorter than copyCount blocks make Array.Copy
            // throw.
            this.Driver.TemperatureModules = new TemperatureModuleCfg[moduleCount * ConfigurationData.TempCfgPerModule];
            System.Array.Copy(oldTempModules, this.Driver.TemperatureModules, copyCount * ConfigurationData.TempCfgPerModule);

            ColumnCfg[] oldColumns = this.Driver.Columns;
            this.Driver.Columns = new ColumnCfg[moduleCount * columnCountPerModule];
            System.Array.Copy(oldColumns, this.Driver.Columns, copyCount * columnCountPerModule);

            ValveCfg[] oldValves = this.Driver.Valves;
            this.Driver.Valves = new ValveCfg[moduleCount * prehCountPerModule];
            System.Array.Copy(oldValves, this.Driver.Valves, copyCount * prehCountPerModule);

            SignalCfg[] oldSignals = this.Driver.Signals;
            this.Driver.Signals = new SignalCfg[moduleCount * ConfigurationData.TempCfgPerModule];
            System.Array.Copy(oldSignals, this.Driver.Signals, copyCount * ConfigurationData.TempCfgPerModule);

            // Shrinking drops the trailing modules as they are. A count of zero empties every
            // array.
            if (moduleCount < oldConnections.Length)
            {
                // Back to a single module: names lose their module number. Internal names keep the
                // "0:" prefix, and valve names are not touched.
                if (moduleCount == 1)
                {
                    for (int i = 0; i < ConfigurationData.TempCfgPerModule; i++)
                    {
                        // Gives CC, PCC, PrehtLeft and PrehtRight without a suffix. Any user-given
                        // name is replaced.
                        this.Driver.TemperatureModules[i].Name = TemperatureModuleCfg.BuildDefaultName(i);
                        // Signal names always follow the temperature channel name plus "_Temp".
                        this.Driver.Signals[i].Name = this.Driver.TemperatureModules[i].Name + "_Temp";
                    }

                    for (int i = 0; i < columnCountPerModule; i++)
                    {
                        // Gives Column_A to Column_D.
                        this.Driver.Columns[i].Name = ColumnCfg.BuildDefaultName(i);
                    }
                }

                return;
            }

            // Each new module is cloned from the entries of module 0 (the first block), not from
            // the last existing module.
            for (int module = oldConnections.Length; module < moduleCount; module++)
            {
                //// create the connections
                this.Driver.Connections[module] = new ConnectionCfg(
                this.Driver.Connections[0]);
                //// create the new temp modules, copying the settings of the temp module at the same position in module#1
                for (int i = 0; i < ConfigurationData.TempCfgPerModule; i++)
                {
                    // The copy takes Installed, Instrument and both limits from module 0's
                    // channel. It rewrites the prefix to the new index and the name to a numbered
                    // default, e.g. "0:PREH.A" for module 2 becomes "2:PREH.A" named "PrehtLeft3".
                    TemperatureModuleCfg newModuleCfg = new TemperatureModuleCfg(
                    this.Driver.TemperatureModules[i],
                    module,
                    i);
                    // Block index example: module 2, channel 3 lands at 2*4+3 = 11.
                    this.Driver.TemperatureModules[module * ConfigurationData.TempCfgPerModule + i] = newModuleCfg;
                }

                //// create the new columns, taking the instrument setting of the colum to the same position in module#1
                for (int i = 0; i < columnCountPerModule; i++)
                {
                    // New columns start not installed. Only the instrument is taken from module 0.
                    // Flow paths are module*2 + i/2, so module 1 gets 2, 2, 3, 3.
                    ColumnCfg newColCfg = new ColumnCfg(
                    horizontalModule,
                    module,
                    i);
                    newColCfg.Instrument = this.Driver.Columns[i].Instrument;
                    this.Driver.Columns[module * columnCountPerModule + i] = newColCfg;
                }

                //// create the new valves, taking the instrument setting of the valve to the same position in module#1
                for (int i = 0; i < prehCountPerModule; i++)
                {
                    // New valves start with type NONE, so HasValves and IsShared ignore them until
                    // a type is set.
                    ValveCfg newValveCfg = new ValveCfg(
                    horizontalModule,
                    module,
                    i);
                    newValveCfg.Instrument = this.Driver.Valves[i].Instrument;
                    this.Driver.Valves[module * prehCountPerModule + i] = newValveCfg;
                }

                //// create the new temp signal for the module temp sensor
                for (int i = 0; i < ConfigurationData.TempCfgPerModule; i++)
                {
                    // Reads the temperature channel already stored at the same index, so the
                    // temperature loop must run first. "2:PREH.A" yields "2:sPREH.A", named
                    // "PrehtLeft3_Temp". Enabled copies Installed.
                    SignalCfg newTempSignalCfg = new SignalCfg(
                    this.Driver.TemperatureModules[module * ConfigurationData.TempCfgPerModule + i],
                    this.Driver.PhysUnitTemperature);
                    this.Driver.Signals[module * ConfigurationData.TempCfgPerModule + i] = newTempSignalCfg;
                }
            }

            // Growing from a single module numbers module 0's names, e.g. "CC" becomes "CC1" and
            // "Column_A" becomes "Column_A1". Growing from two or more leaves module 0's names
            // alone.
            if (oldConnections.Length == 1)
            {
                for (int i = 0; i < ConfigurationData.TempCfgPerModule; i++)
                {
                    this.Driver.TemperatureModules[i].Name = TemperatureModuleCfg.BuildDefaultName(0, i);
                    this.Driver.Signals[i].Name = this.Driver.TemperatureModules[i].Name + "_Temp";
                }

                for (int i = 0; i < columnCountPerModule; i++)
                {
                    this.Driver.Columns[i].Name = ColumnCfg.BuildDefaultName(i, 0);
                }

                if (moduleCount > 1)
                {
                    //// we currently have unintialized temp modules (when coming from a old single module config)
                    //// those uninitialized temp modules config do not blink but the software assumes they belong to
                    //// other instruments
                    //// to avoid this we try to detect an already assigned instrument and use it for non-assigned ones
                    //// we detect the instrument which is shared with the 'better channel', the Preheater A first, then column
                    long instrumentNdx = 0;
                    // Looks for a PREH.A channel with a nonzero instrument in any module. It stops
                    // at the first installed one. Otherwise the last nonzero one found wins.
                    foreach (TemperatureModuleCfg tempMod in this.Driver.TemperatureModules)
                    {
                        if ((ConfigurationData.NameWithoutModuleIndex(tempMod.internalName) == "PREH.A") && (tempMod.Instrument != 0))
                        {
                            instrumentNdx = tempMod.Instrument;
                            if (tempMod.Installed == true)
                            {
                                break;
                            }
                        }
                    }

                    //// if we still found no instrument then we cannot guess from the temperature ch settings we have to go for detection over the columns
                    if (instrumentNdx == 0)
                    {
                        // Fallback to the left-side columns (Col.L.U, Col.L.D), with the same
                        // rule: first installed wins, else the last nonzero.
                        foreach (ColumnCfg colCfg in this.Driver.Columns)
                        {
                            if ((ConfigurationData.NameWithoutModuleIndex(colCfg.internalName).StartsWith("Col.L")) && (colCfg.Instrument != 0))
                            {
                                instrumentNdx = colCfg.Instrument;
                                if (colCfg.Installed == true)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    //// did we find an instrument?
                    if (instrumentNdx != 0)
                    {
                        //// yes, simply assign it to all channels
                        foreach (TemperatureModuleCfg tempModule in this.Driver.TemperatureModules)
                        {
                            // Overwrites every temperature channel, valve and column in all
                            // modules with the found instrument, including ones that held another
                            // instrument.
                            tempModule.Instrument = instrumentNdx;
                        }

                        foreach (ValveCfg valve in this.Driver.Valves)
                        {
                            valve.Instrument = instrumentNdx;
                        }

                        foreach (ColumnCfg column in this.Driver.Columns)
                        {
                            column.Instrument = instrumentNdx;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes a module from the configuration
        /// </summary>
        /// <param name="moduleIndexToRemove">The 0 based index of the module to remove</param>
        public void RemoveConfigModule(int moduleIndexToRemove)
        {
            int prehCountPerModule = ConfigurationData.TempCfgPerModule - 2;
            int columnCountPerModule = 2 * prehCountPerModule;
            bool horizontalModule = false;

            //// sanity checks 
            if (moduleIndexToRemove >= this.Driver.Connections.Length ||
                moduleIndexToRemove < 0)
            {
                //// do nothing
                return;
            }

            //// cannot remove sole module
            if (this.Driver.Connections.Length == 1)
            {
                //// do nothing
                return;
            }

            // Indexes out of range and removing the only module returned above with no change.
            // Modules before the removed one are copied unchanged to the same positions.
            int newModuleCount = this.Driver.Connections.Length - 1;
            int requiredCopyCount = moduleIndexToRemove;

            //// create a node for each connection
            ConnectionCfg[] oldConnections = this.Driver.Connections;
            this.Driver.Connections = new ConnectionCfg[newModuleCount];
            // Only the first moduleIndexToRemove blocks are copied. The shift below fills the
            // rest.
            System.Array.Copy(oldConnections, this.Driver.Connections, requiredCopyCount);

            TemperatureModuleCfg[] oldTempModules = this.Driver.TemperatureModules;
            this.Driver.TemperatureModules = new TemperatureModuleCfg[newModuleCount * ConfigurationData.TempCfgPerModule];
            System.Array.Copy(oldTempModules, this.Driver.TemperatureModules, requiredCopyCount * ConfigurationData.TempCfgPerModule);

            ColumnCfg[] oldColumns = this.Driver.Columns;
            this.Driver.Columns = new ColumnCfg[newModuleCount * columnCountPerModule];
            System.Array.Copy(oldColumns, this.Driver.Columns, requiredCopyCount * columnCountPerModule);

            ValveCfg[] oldValves = this.Driver.Valves;
            this.Driver.Valves = new ValveCfg[newModuleCount * prehCountPerModule];
            System.Array.Copy(oldValves, this.Driver.Valves, requiredCopyCount * prehCountPerModule);

            SignalCfg[] oldSignals = this.Driver.Signals;
            this.Driver.Signals = new SignalCfg[newModuleCount * ConfigurationData.TempCfgPerModule];
            System.Array.Copy(oldSignals, this.Driver.Signals, requiredCopyCount * ConfigurationData.TempCfgPerModule);

            // False when the last module is removed, since nothing then needs to move.
            if (moduleIndexToRemove < newModuleCount)
            {
                // Each later module moves up one slot. The same objects are reused and renamed,
                // not copied.
                for (int lv = moduleIndexToRemove; lv < newModuleCount; lv++)
                {
                    //// move rest of configs up
                    int lvPlusOne = lv + 1;

                    //// shift the connections
                    this.Driver.Connections[lv] = oldConnections[lvPlusOne];

                    //// shift the temp modules and rename them to the new module index
                    for (int i = 0; i < ConfigurationData.TempCfgPerModule; i++)
                    {
                        // "2:PCC" moved to slot 1 becomes "1:PCC" named "PCC2". Any user-given
                        // name is replaced by the default.
                        TemperatureModuleCfg newtempModuleCfg = oldTempModules[lvPlusOne * ConfigurationData.TempCfgPerModule + i];
                        newtempModuleCfg.internalName = string.Format("{0:D}:{1}", lv, ConfigurationData.NameWithoutModuleIndex(newtempModuleCfg.internalName));
                        newtempModuleCfg.Name = TemperatureModuleCfg.BuildDefaultName(lv, i);
                        this.Driver.TemperatureModules[lv * ConfigurationData.TempCfgPerModule + i] = newtempModuleCfg;
                    }

                    for (int i = 0; i < columnCountPerModule; i++)
                    {
                        ColumnCfg newColCfg = oldColumns[lvPlusOne * columnCountPerModule + i];
                        // Internal name is rebuilt from scratch with vertical naming, whatever it
                        // was before.
                        newColCfg.internalName = ColumnCfg.BuildInternalName(horizontalModule, i, lv);
                        newColCfg.Name = ColumnCfg.BuildDefaultName(i, lv);
                        // Flow path is lv*2 for columns 0 and 1 and lv*2+1 for columns 2 and 3.
                        // This matches the vertical ColumnCfg constructor; slot 1 gives 2, 2, 3,
                        // 3.
                        newColCfg.FlowPathIndex = lv * 2;
                        if (i >= 2)
                        {
                            newColCfg.FlowPathIndex++;
                        }

                        this.Driver.Columns[lv * columnCountPerModule + i] = newColCfg;
                    }

                    for (int i = 0; i < prehCountPerModule; i++)
                    {
                        ValveCfg newValveCfg = oldValves[(lvPlusOne * prehCountPerModule) + i];
                        string internalName = ConfigurationData.NameWithoutModuleIndex(newValveCfg.internalName);
                        newValveCfg.internalName = string.Format("{0:D}:{1}", lv, internalName);
                        // Name becomes the bare control name, e.g. "UpperValve", without a module
                        // number. Any user-given name is dropped.
                        newValveCfg.Name = internalName;
                        this.Driver.Valves[lv * prehCountPerModule + i] = newValveCfg;
                    }

                    //// shift the temp signals for the module temp sensors
                    for (int i = 0; i < ConfigurationData.TempCfgPerModule; i++)
                    {
                        SignalCfg newTempSignalCfg = oldSignals[lvPlusOne * ConfigurationData.TempCfgPerModule + i];
                        newTempSignalCfg.internalName = string.Format("{0:D}:{1}", lv, ConfigurationData.NameWithoutModuleIndex(newTempSignalCfg.internalName));
                        // Uses the temperature channel already moved into this slot, so the
                        // temperature loop above must run first.
                        newTempSignalCfg.Name = this.Driver.TemperatureModules[lv * ConfigurationData.TempCfgPerModule + i].Name + "_Temp";
                        this.Driver.Signals[lv * ConfigurationData.TempCfgPerModule + i] = newTempSignalCfg;
                    }
                }
            }

            // Back to one module: temperature channel, signal and column names lose their number.
            // Valve names and internal "0:" prefixes stay as they are.
            if (newModuleCount == 1)
            {
                for (int i = 0; i < ConfigurationData.TempCfgPerModule; i++)
                {
                    this.Driver.TemperatureModules[i].Name = TemperatureModuleCfg.BuildDefaultName(i);
                    this.Driver.Signals[i].Name = this.Driver.TemperatureModules[i].Name + "_Temp";
                }

                for (int i = 0; i < columnCountPerModule; i++)
                {
                    // A module index of -1 means no suffix, giving Column_A to Column_D.
                    this.Driver.Columns[i].Name = ColumnCfg.BuildDefaultName(i, -1);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this configuration shares some ressources
        /// </summary>
        [XmlIgnore]
        public bool IsShared
        {
            get
            {
                // ORs the instrument bitmaps of installed temperature channels, typed valves and
                // installed columns. Uninstalled entries do not count.
                long instrumentMap = 0;
                foreach (TemperatureModuleCfg temperatureModule in this.Driver.TemperatureModules)
                {
                    if (temperatureModule.Installed)
                    {
                        instrumentMap = instrumentMap | temperatureModule.Instrument;
                    }
                }

                foreach (ValveCfg valve in this.Driver.Valves)
                {
                    if (valve.Type != Vanquish_ValveType.NONE)
                    {
                        instrumentMap = instrumentMap | valve.Instrument;
                    }
                }

                foreach (ColumnCfg column in this.Driver.Columns)
                {
                    if (column.Installed)
                    {
                        instrumentMap = instrumentMap | column.Instrument;
                    }
                }

                int shareCount = 0;
                long mask = 1;
                // Counts the distinct bits among the low 16 only; higher bits are ignored.
                // Instruments 0x1 and 0x4 give the map 0x5, so two bits, so shared.
                for (; mask < 0x10000; mask <<= 1)
                {
                    if ((instrumentMap & mask) != 0)
                    {
                        shareCount++;
                    }
                }

                return shareCount > 1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this module is running in combined mode
        /// </summary>
        [XmlIgnore]
        public bool IsCombinedMode
        {
            get
            {
                // Combined mode means more than one connection. Zero or one connection is not
                // combined.
                return (this.Driver.Connections.Length > 1);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the instrument has any valves
        /// </summary>
        [XmlIgnore]
        public bool HasValves
        {
            get
            {
                foreach (ValveCfg valve in this.Driver.Valves)
                {
                    if (valve.Type != Vanquish_ValveType.NONE)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a OR'd bitmap of the instruments configured 
        /// </summary>
        [XmlIgnore]
        public long AttachedTo
        {
            get
            {
                // Unlike IsShared, this ignores Installed and valve type. Of the temperature
                // channels it counts only PREH.A and PREH.B, not CC or PCC.
                long instrumentMap = 0;
                foreach (TemperatureModuleCfg temperatureModule in this.Driver.TemperatureModules)
                {
                    if (NameWithoutModuleIndex(temperatureModule.internalName).StartsWith("PREH"))
                    {
                        instrumentMap = instrumentMap | temperatureModule.Instrument;
                    }
                }

                foreach (ValveCfg valve in this.Driver.Valves)
                {
                    instrumentMap = instrumentMap | valve.Instrument;
                }

                foreach (ColumnCfg column in this.Driver.Columns)
                {
                    instrumentMap = instrumentMap | column.Instrument;
                }

                return instrumentMap;
            }
        }

        /// <summary>
        /// Get channel name without the module prefix (e.g. 0:PREH.A --> PREH.A)
        /// </summary>
        /// <param name="internalName">The ChannelInfo showing the internalName like 0:PREH.A</param>
        /// <returns>The channel name without the module prefix</returns>
        public static string NameWithoutModuleIndex(string internalName)
        {
            // Strips up to the first colon only. With no colon, IndexOf gives -1 and the whole
            // string is returned. A null name throws.
            int colonPos = internalName.IndexOf(':');
            return internalName.Substring(colonPos + 1);
        }

        /// <summary>
        /// Gets the moduleindex from the internalName (e.g. 0:PREH.A --> 0)
        /// </summary>
        /// <param name="internalName">The ChannelInfo showing the internalName like 0:PREH.A</param>
        /// <returns>The module index (0=no module or module 0, 1 means module 1 etc...)</returns>
        public static int ModuleIndexFromName(string internalName)
        {
            // Yields 0 when there is no colon, the colon is first, or the prefix is not a number.
            // So "CC" and "0:CC" both map to module 0. "12:CC" gives 12.
            int moduleIndex = 0;
            int colonPosition = internalName.IndexOf(':');
            if (colonPosition > 0)
            {
                int.TryParse(internalName.Substring(0, colonPosition), out moduleIndex);
            }

            return moduleIndex;
        }

        /// <summary>
        /// Gets a temperature module config based in its channels internalname
        /// </summary>
        /// <param name="channelInternalName">the channels internalname</param>
        /// <returns>The matching Temperaturemodule config</returns>
        public TemperatureModuleCfg GetTempModuleCfgFromChannelName(string channelInternalName)
        {
            // Accepts a temperature or signal internal name with or without the module prefix,
            // e.g. "1:sPREH.A", "PREH.A" or "sCC". It returns null when nothing matches.
            TemperatureModuleCfg tempModuleCfg = null;
            int moduleIndex = 0;
            string test = channelInternalName;
            if (channelInternalName.IndexOf(':') > 0)
            {
                moduleIndex = ConfigurationData.ModuleIndexFromName(channelInternalName);
                test = ConfigurationData.NameWithoutModuleIndex(channelInternalName);
            }

            // Strips one leading lowercase 's', the marker SignalCfg adds. Temperature channel
            // names start in uppercase, so they are not affected.
            if (test.StartsWith("s"))
            {
                test = test.Substring(1);
            }

            // Rebuilds the full "index:name" form, so an unprefixed "PREH.A" matches "0:PREH.A".
            test = string.Format("{0:D}:{1}", moduleIndex, test);
            foreach (TemperatureModuleCfg curr in this.Driver.TemperatureModules)
            {
                if (curr.internalName.Equals(test, System.StringComparison.InvariantCulture))
                {
                    tempModuleCfg = curr;
                    break;
                }
            }

            return tempModuleCfg;
        }

        /// <summary>
        /// Gets a signal config based on a temperaturechannels internalname
        /// </summary>
        /// <param name="channelInternalName">The temperature channels internalname</param>
        /// <returns>The matching temperature signal config</returns>
        public SignalCfg GetSignalCfgFromTempModuleName(string channelInternalName)
        {
            // Expects a temperature channel name without the 's'. Unprefixed names count as module
            // 0. It returns null when no signal matches.
            SignalCfg signalCfg = null;
            int moduleIndex = ConfigurationData.ModuleIndexFromName(channelInternalName);
            foreach (SignalCfg signalCfgCurr in this.Driver.Signals)
            {
                if (moduleIndex == ConfigurationData.ModuleIndexFromName(signalCfgCurr.internalName))
                {
                    string tempName = ConfigurationData.NameWithoutModuleIndex(signalCfgCurr.internalName);
                    // The length check keeps a name that is just "s" as it is.
                    if ((tempName.Length > 1) && (tempName[0] == 's'))
                    {
                        tempName = tempName.Substring(1);
                    }

                    if (tempName.Equals(ConfigurationData.NameWithoutModuleIndex(channelInternalName), System.StringComparison.InvariantCulture))
                    {
                        signalCfg = signalCfgCurr;
                        break;
                    }
                }
            }

            return signalCfg;
        }
    }

    /// <summary>
    /// Driver configuration data
    /// </summary>
    public class DriverCfg
    {
        /// <summary>
        /// Any attributes.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        /// <summary>
        /// Any elements.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] XElements;

        /// <summary>
        /// Gets or sets the version of the configuration, default is 0 (=orphan version, testing only)
        /// </summary>
        [XmlAttribute("configversion")]
        public int ConfigVersion { get; set; }

        /// <summary>
        /// Gets or sets the base version of the configuration, default is 0
        /// </summary>
        [XmlAttribute("baseversion")]
        public int BaseVersion { get; set; }

        /// <summary>
        /// the instrument this configuration resides on
        /// </summary>
        public long InstrumentMap { get; set; }

        /// <summary>
        /// Gets or sets the device name
        /// </summary>
        public string MainDeviceName { get; set; }

        /// <summary>
        /// Gets or sets the device ID
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// Gets or sets Connection information
        /// </summary>
        public ConnectionCfg[] Connections { get; set; }

        /// <summary>
        /// Gets or sets the temperature modules
        /// </summary>
        public TemperatureModuleCfg[] TemperatureModules { get; set; }

        /// <summary>
        /// Gets or sets the physical unit for when converting temps to signal values (C or F)
        /// </summary>
        public string PhysUnitTemperature { get; set; }

        /// <summary>
        /// Gets or sets the columns information
        /// </summary>
        public ColumnCfg[] Columns { get; set; }

        /// <summary>
        /// Gets or sets the physical unit for a pressure signal 
        /// </summary>
        public string PhysUnitPressure { get; set; }

        /// <summary>
        /// Gets or sets valve information
        /// </summary>
        public ValveCfg[] Valves { get; set; }

        /// <summary>
        /// Gets or sets signal information
        /// </summary>
        public SignalCfg[] Signals { get; set; }

        /// <summary>
        /// Gets or sets channel information for the debug channels
        /// </summary>
        public DebugChannelCfg[] DebugChannels { get; set; }

        /// <summary>
        /// Gets or sets information how to operate the debug channels
        /// </summary>
        public DebugCfg DebugOption { get; set; }
    }

    /// <summary>
    /// Controller model information
    /// </summary>
    public class ConnectionCfg
    {
        /// <summary>
        /// Any attributes.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        /// <summary>
        /// Any elements.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] XElements;

        /// <summary>
        /// Gets or sets the connection state
        /// </summary>
        public VirtualState State { get; set; }

        /// <summary>
        /// Gets or sets the USB address (to identify the controller)
        /// </summary>
        public string USBAddress { get; set; }

        /// <summary>
        /// Gets or sets the model number
        /// </summary>
        public string ModelNo { get; set; }

        /// <summary>
        /// gets or sets the feature capabilities
        /// </summary>
        public int FeatureCapabilities { get; set; }

        /// <summary>
        /// gets or sets if the pumpview is supposed to boot up
        /// </summary>
        public bool ActivatePumpView { get; set; }

        /// <summary>
        /// default constructor for serialization
        /// </summary>
        private ConnectionCfg()
        {
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="copyFrom">our origin</param>
        internal ConnectionCfg(ConnectionCfg copyFrom)
        {
            // The clone is a new controller slot with the source's model and settings. Extension
            // attributes and elements are not copied.
            this.State = copyFrom.State;
            this.FeatureCapabilities = copyFrom.FeatureCapabilities;
            this.ActivatePumpView = copyFrom.ActivatePumpView;
            this.ModelNo = copyFrom.ModelNo;
            // Address left empty so the clone does not claim the source's controller.
            this.USBAddress = string.Empty;
        }

        /// <summary>
        /// Constructor expecting a modelNumber
        /// </summary>
        /// <param name="modelNo">the model Number</param>
        public ConnectionCfg(string modelNo)
        {
            // New connections start OFF with no address and no feature bits.
            this.State = VirtualState.OFF;
            this.USBAddress = string.Empty;
            this.ModelNo = modelNo;
            this.FeatureCapabilities = 0;
            this.ActivatePumpView = false;
        }

        /// <summary>
        /// Gets the product line of this instrument: "C" for Vanquish_Core Series, 
        /// "H" for Vanquish_Horizon Series, "F" for Vanquish_Flex Series, "N" for Vanquish_Neo Series
        /// </summary>
        [XmlIgnore]
        public char ProductLineMarker
        {
            // Reads the second character of the model number, e.g. "VH-C10-A" gives 'H'.
            get
            {
                //// the second letter of the model number contains the product line
                if (String.IsNullOrEmpty(this.ModelNo) || this.ModelNo.Length < 2)
                {
                    // The assert fires only in debug builds. Release builds fall back silently to
                    // 'C', which selects the lower Core and Neo upper limits.
                    System.Diagnostics.Debug.Assert(false, "Missing or wrong model number!");
                    return 'C';
                }
                else
                {
                    return this.ModelNo[1];
                }
            }
        }
    }

    /// <summary>
    /// Contains the configurationdata for a temperaturemodule
    /// </summary>
    public class TemperatureModuleCfg
    {
        /// <summary>
        /// Any attributes.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        /// <summary>
        /// Any elements.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] XElements;

        /// <summary>
        /// Gets or sets the internalname of the channel (could be 0:CC,0:PCC,0:PREH.A,0:PREH.B)
        /// </summary>
        [XmlAttribute]
        public string internalName { get; set; }

        /// <summary>
        /// Gets or sets if this module is installed or not
        /// </summary>
        public bool Installed { get; set; }

        /// <summary>
        /// Gets or sets the name if this module (could be CC, PCC, PrehtLeft, PrehtRight)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the lower temperature limit
        /// </summary>
        public double LowerLimit { get; set; }

        /// <summary>
        /// Gets or sets the latest upper temperature limit, use SetHWLimits to reflect 
        /// productline differences
        /// </summary>
        public double UpperLimit { get; set; }

        /// <summary>
        /// Gets or sets the instrument this control resides on
        /// </summary>
        public long Instrument { get; set; }

        /// <summary>
        /// default constructor for serialization: must not be used to create a new TemperatureModuleCfg!
        /// </summary>
        private TemperatureModuleCfg()
        {
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="copyFrom">the temperature module configuration to copy from</param>
        /// <param name="moduleIndex">the 0 based module index of the new configuration</param>
        /// <param name="temperatureNdxInModule">Index into a temperature of installed modules (0=CC, 1=PCC, 2=Left Preheater, 3=Right Preheater)</param>
        internal TemperatureModuleCfg(TemperatureModuleCfg copyFrom, int moduleIndex, int temperatureNdxInModule)
        {            
            // The internal name comes from the source channel, while the name comes from
            // temperatureNdxInModule, so callers must pass the source's own index. Extension data
            // is not copied.
            this.internalName = string.Format("{0:D}:{1}", moduleIndex, ConfigurationData.NameWithoutModuleIndex(copyFrom.internalName));
            this.Installed = copyFrom.Installed;
            this.Instrument = copyFrom.Instrument;
            this.LowerLimit = copyFrom.LowerLimit;
            this.UpperLimit = copyFrom.UpperLimit;
            this.Name = TemperatureModuleCfg.BuildDefaultName(moduleIndex, temperatureNdxInModule);
        }

        /// <summary>
        /// Constructor create a new temperaturemodule
        /// </summary>
        /// <param name="temperatureNdxInModule">index into: Cc, Pcc, Preh.A(left), Preh.B(right)</param>
        public TemperatureModuleCfg(int temperatureNdxInModule)
        {
            // A new channel always belongs to module 0. It is installed, has no instrument and
            // gets an unnumbered name. Limits stay 0 until SetHWLimits is called.
            this.internalName = TemperatureModuleCfg.BuildInternalName(0, temperatureNdxInModule);
            this.Installed = true;
            this.Instrument = 0;
            this.Name = TemperatureModuleCfg.BuildDefaultName(-1, temperatureNdxInModule);
        }

        /// <summary>
        /// Builds the channel internal name from a module temperature index
        /// </summary>
        /// <param name="moduleIndex">The 0 based module number</param>
        /// <param name="temperatureNdxInModule">Index into a temperature of installed modules (0=CC, 1=PCC, 2=Left Preheater, 3=Right Preheater)</param>
        /// <returns>The channel internal name e.g. 0:PREH.A</returns>
        internal static string BuildInternalName(int moduleIndex, int temperatureNdxInModule)
        {
            string channelName = string.Empty;
            // Indexes outside 0 to 3 leave the channel name empty, giving e.g. "0:". These names
            // differ from the default names (PREH.A versus PrehtLeft).
            switch (temperatureNdxInModule)
            {
                case 0:
                    channelName = "CC";
                    break;
                case 1:
                    channelName = "PCC";
                    break;
                case 2:
                    channelName = "PREH.A";
                    break;
                case 3:
                    channelName = "PREH.B";
                    break;
            }

            // Module 1, index 2 gives "1:PREH.A".
            return string.Format("{0:D}:{1}", moduleIndex, channelName);
        }

        /// <summary>
        /// Builds default channel info from a module temperature index
        /// </summary>
        /// <param name="temperatureNdxInModule">Index into a temperature of installed modules (0=CC, 1=PCC, 2=Left Preheater, 3=Right Preheater)</param>
        /// <returns>The channel description</returns>
        internal static string BuildDefaultName(int temperatureNdxInModule)
        {
            // Unnumbered form, used while only one module exists.
            return TemperatureModuleCfg.BuildDefaultName(-1, temperatureNdxInModule);
        }

        /// <summary>
        /// Builds default channel info from a module temperature index
        /// </summary>
        /// <param name="moduleIndex">The 0 based module number</param>
        /// <param name="temperatureNdxInModule">Index into a temperature of installed modules (0=CC, 1=PCC, 2=Left Preheater, 3=Right Preheater)</param>
        /// <returns>The channel description</returns>
        internal static string BuildDefaultName(int moduleIndex, int temperatureNdxInModule)
        {
            string channelName = string.Empty;
            switch (temperatureNdxInModule)
            {
                case 0:
                    channelName = "CC";
                    break;
                case 1:
                    channelName = "PCC";
                    break;
                case 2:
                    channelName = "PrehtLeft";
                    break;
                case 3:
                    channelName = "PrehtRight";
                    break;
            }

            string moduleIDString = string.Empty;
            // The suffix is 1-based and omitted for a negative module index. (1, 2) gives
            // "PrehtLeft2", and (-1, 2) gives "PrehtLeft".
            if (moduleIndex >= 0)
            {
                moduleIDString = (moduleIndex + 1).ToString("D");
            }

            return channelName + moduleIDString;
        }

        /// <summary>
        /// Gets the default lower hardware temperature limit of a temperature channel
        /// </summary>
        /// <param name="productLine">C,H,F for Core/Horizon/Flex Series</param>
        /// <param name="temperatureNdxInModule">Index into a temperature of installed modules (0=CC, 1=PCC, 2=Left Preheater, 3=Right Preheater)</param>
        /// <returns>The lower module limits</returns>
        public static double GetLowerHWLimit(char productLine, int temperatureNdxInModule)
        {
            // The product line is not used. CC gets 5, PCC 40, and the preheaters and any other
            // index 30.
            double lowerHWLimit = 30.0;

            if (temperatureNdxInModule == 0)
            {
                lowerHWLimit = 5.0;
            }
            else if (temperatureNdxInModule == 1)
            {
                lowerHWLimit = 40.0;
            }

            return lowerHWLimit;
        }

        /// <summary>
        /// Gets the default upper hardware temperature limit of a temperature channel for the productline
        /// </summary>
        /// <param name="productLine">C,H,F,N for Core/Horizon/Flex /Neo Series</param>
        /// <param name="temperatureNdxInModule">Index into a temperature of installed modules (0=CC, 1=PCC, 2=Left Preheater, 3=Right Preheater)</param>
        /// <returns>the upper module limits</returns>
        public static double GetUpperHWLimit(char productLine, int temperatureNdxInModule)
        {
            // PCC is 80 on every product line. The other channels get 120, or 85 for 'C' and 'N'.
            // 'H', 'F' and unknown markers all get 120.
            double upperHWLimit = (temperatureNdxInModule == 1) ? 80.0 : 120.0;

            if ((productLine == 'C') || (productLine == 'N'))
            {
                upperHWLimit = (temperatureNdxInModule == 1) ? 80.0 : 85.0;
            }

            return upperHWLimit;
        }

        /// <summary>
        /// makes the upper and lower limits of this temperaturemodule comply to the default limits
        /// of the productline (if this temperaturemodule module is one)
        /// </summary>
        /// <param name="productLine">C,H,F for Core/Horizon/Flex /Neo Series</param>
        /// <param name="temperatureNdxInModule">Index into a temperature of installed modules (0=CC, 1=PCC, 2=Left Preheater, 3=Right Preheater)</param>
        public void SetHWLimits(char productLine, int temperatureNdxInModule)
        {
            // Overwrites both limits, discarding any values set before.
            this.LowerLimit = TemperatureModuleCfg.GetLowerHWLimit(productLine, temperatureNdxInModule);
            this.UpperLimit = TemperatureModuleCfg.GetUpperHWLimit(productLine, temperatureNdxInModule);
        }
    }

    /// <summary>
    /// contains the configuration for a valve
    /// </summary>
    public class ValveCfg
    {
        /// <summary>
        /// Any attributes.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        /// <summary>
        /// Any elements.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] XElements;

        /// <summary>
        /// Gets or sets the internalname of the channel (could be 0:LowerValve,0:UpperValve,1:LowerValve and 1:UpperValve)
        /// </summary>
        [XmlAttribute]
        public string internalName { get; set; }

        /// <summary>
        /// Gets or sets the control type
        /// </summary>
        public Vanquish_ValveType Type { get; set; }

        // <summary>
        // Gets or sets the control name
        // </summary>
        public string Name { get; set; }
                
        /// <summary>
        /// Gets or sets the instrument this control resides on
        /// </summary>
        public long Instrument { get; set; }

        /// <summary>
        /// Set false by both constructors and by the version upgrade.
        /// </summary>
        public bool UsedAsExtensionValve { get; set; }

        /// <summary>
        /// Defaults to 200 in both constructors and in the version upgrade.
        /// </summary>
        public int MethodTransferKitVolume { get; set; }

        /// <summary>
        /// default constructor for serialization: must not be used to create a new ValveCfg!
        /// </summary>
        private ValveCfg()
        {
        }

        /// <summary>
        /// Constructor for a valve within a module
        /// </summary>
        /// <param name="horizontalOrientation">true=left/right valves index assignment, false= upper/lower valves index assignment</param>
        /// <param name="moduleIndex">0 based module index (0 = top module, single module mode or combined mode module#1 )</param>
        /// <param name="valveNdxInModule">the valve in question, either 0(lower/left) or 1(upper/right)</param>
        internal ValveCfg(bool horizontalOrientation, int moduleIndex, int valveNdxInModule)
        {
            // The module index is the second argument here but the third in BuildInternalName and
            // BuildDefaultName. The name gets a 1-based suffix, so module 0 gives "LowerValve1".
            this.internalName = BuildInternalName(horizontalOrientation, valveNdxInModule, moduleIndex);
            this.Name = BuildDefaultName(horizontalOrientation, valveNdxInModule, moduleIndex);
            this.Type = Vanquish_ValveType.NONE;
            this.Instrument = 0;
            this.UsedAsExtensionValve = false;
            this.MethodTransferKitVolume = 200;
        }

        /// <summary>
        /// Constructor for a valve of the first module
        /// </summary>
        /// <param name="horizontalOrientation">true=left/right valves index assignment, false= upper/lower valves index assignment</param>
        /// <param name="valveIndex">the valve in question, either 0(lower/left) or 1(upper/right)</param>
        public ValveCfg(bool horizontalOrientation, int valveIndex)
        {
            // Module 0 internal name with an unnumbered default name, for single-module use.
            this.internalName = BuildInternalName(horizontalOrientation, valveIndex);
            this.Name = BuildDefaultName(horizontalOrientation, valveIndex);
            this.Type = Vanquish_ValveType.NONE;
            this.Instrument = 0;
            this.UsedAsExtensionValve = false;
            this.MethodTransferKitVolume = 200;
        }

        /// <summary>
        /// Builds channel info from a valve index
        /// </summary>
        /// <param name="horizontalOrientation">true=left/right valves index assignment, false= upper/lower valves index assignment</param>
        /// <param name="valveNdxInModule">The valve index with a module (0(lower/left) or 1 (upper/right)</param>
        /// <param name="moduleIndex">the 0 based module index</param>
        /// <returns>The internal valve name</returns>
        internal static string BuildInternalName(bool horizontalOrientation, int valveNdxInModule, int moduleIndex = 0)
        {
            // Any index other than 0 maps to upper or right. (false, 1, module 2) gives
            // "2:UpperValve".
            string control = horizontalOrientation ? 
                (valveNdxInModule == 0) ? "LeftValve" : "RightValve" : 
                (valveNdxInModule == 0) ? "LowerValve" : "UpperValve";
            return string.Format("{0:D}:{1}", moduleIndex, control);
        }

        /// <summary>
        /// builds the default valve name based on the module index and valve number
        /// </summary>
        /// <param name="horizontalOrientation">true=left/right valves index assignment, false= upper/lower valves index assignment</param>
        /// <param name="valveNdxInModule">The valve index with a module (0(lower/left) or 1 (upper/right)</param>
        /// <param name="moduleIndex">the 0 based module index</param>
        /// <returns>The default valve name</returns>
        internal static string BuildDefaultName(bool horizontalOrientation, int valveNdxInModule, int moduleIndex = -1)
        {
            string control = horizontalOrientation ?
                (valveNdxInModule == 0) ? "LeftValve" : "RightValve" :
                (valveNdxInModule == 0) ? "LowerValve" : "UpperValve";

            // A negative module index gives the bare name. Otherwise the suffix is module + 1.
            if (moduleIndex < 0)
            {
                return control;
            }
            else
            {
                return string.Format("{0}{1}", control, moduleIndex + 1);
            }
        }
    }

    /// <summary>
    /// contains the configuration for a (heated) column
    /// </summary>
    public class ColumnCfg
    {
        /// <summary>
        /// Any attributes.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        /// <summary>
        /// Any elements.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] XElements;

        /// <summary>
        /// Gets or sets the internalname of the channel (could be 0:Col.L.U,0:Col.L.D,...,1:Col.A,1:Col.B,...)
        /// </summary>
        [XmlAttribute]
        public string internalName { get; set; }

        /// <summary>
        /// Gets or sets if this column is installed or not
        /// </summary>
        public bool Installed { get; set; }

        /// <summary>
        /// Gets or sets the name of this column
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the instrument this control resides on
        /// </summary>
        public long Instrument { get; set; }

        /// <summary>
        /// Gets or sets the flowpath index of this column
        /// </summary>
        public int FlowPathIndex { get; set; }

        /// <summary>
        /// default constructor for serialization: must not be used to create a new ColumnCfg!
        /// </summary>
        private ColumnCfg()
        {
        }

        /// <summary>
        /// Constructor for a column of the first module
        /// </summary>
        /// <param name="horizontalOrientation">true=colulmns indexed from top to bottom, false = left to right as marked on the module</param>
        /// <param name="columnNdxInModule">the column in question, indexing top to bottom</param>
        public ColumnCfg(bool horizontalOrientation, int columnNdxInModule)
        {
            this.internalName = BuildInternalName(horizontalOrientation, columnNdxInModule);
            this.Name = BuildDefaultName(columnNdxInModule);
            // Horizontal gives one flow path per column. Vertical pairs them, so columns 0 to 3
            // map to 0, 0, 1, 1.
            if (horizontalOrientation)
            {
                this.FlowPathIndex = columnNdxInModule;
            }
            else
            {
                this.FlowPathIndex = columnNdxInModule / 2;
            }

            this.Installed = false;
            this.Instrument = 0;
        }

        /// <summary>
        /// builds a new columncfg with channel index
        /// </summary>
        /// <param name="horizontalOrientation">true=colulmns indexed from top to bottom, false = left to right as marked on the module</param>
        /// <param name="moduleIndex">The module index this belongs to</param>
        /// <param name="columnNdxInModule">the column in question, indexing top to bottom</param>
        internal ColumnCfg(bool horizontalOrientation, int moduleIndex, int columnNdxInModule)
        {
            this.internalName = BuildInternalName(horizontalOrientation, columnNdxInModule, moduleIndex);
            this.Name = BuildDefaultName(columnNdxInModule, moduleIndex);
            if (horizontalOrientation)
            {
                // Horizontal module 1, column 2 gives 1*6+2 = 8.
                this.FlowPathIndex = moduleIndex * 6 + columnNdxInModule;
            }
            else
            {
                // Vertical module 1, column 3 gives 1*2+1 = 3, the same rule RemoveConfigModule
                // applies.
                this.FlowPathIndex = moduleIndex * 2 + columnNdxInModule / 2;
            }

            this.Installed = false;
            this.Instrument = 0;
        }

        /// <summary>
        ///  Builds a internal column name 
        /// </summary>
        /// <param name="horizontalOrientation">true=colulmns indexed from top to bottom, false = left to right as marked on the module</param>
        /// <param name="columnNdxInModule">the column in question, indexing top to bottom</param>
        /// <param name="moduleIndex">Module index this column belongs to</param>
        /// <returns>The internal column name</returns>
        public static string BuildInternalName(bool horizontalOrientation, int columnNdxInModule, int moduleIndex = 0)
        {
            if (horizontalOrientation)
            {
                // Letters count up from A, so column 2 of module 1 gives "1:Col.C".
                char colName = (char)('A' + columnNdxInModule);
                return string.Format("{0:D}:Col.{1}", moduleIndex, colName);
            }
            else
            {
                // Vertical mapping: 0 is L.U, 1 is L.D, 2 is R.U and 3 is R.D. Only the L forms
                // match the column search in SetConfigModuleCount.
                string inchCol = (columnNdxInModule > 1) ? "R" : "L";
                string outchCol = "U";
                switch (columnNdxInModule)
                {
                    case 1:
                    case 3: 
                        outchCol = "D";
                        break;
                }

                return string.Format("{0:D}:Col.{1}.{2}", moduleIndex, inchCol, outchCol);
            }
        }

        /// <summary>
        /// builds the default column name based on the module index and column number
        /// </summary>
        /// <param name="columnIndex">the column index with the module</param>
        /// <param name="moduleIndex">the module index the column belongs to</param>
        /// <returns>The default column name</returns>
        internal static string BuildDefaultName(int columnIndex, int moduleIndex = -1)
        {
            // The letter comes from the index, and the suffix is module + 1. (2, 1) gives
            // "Column_C2", and (2, -1) gives "Column_C".
            char colName = (char)('A' + columnIndex);
            if (moduleIndex < 0)
            {
                return string.Format("Column_{0}", colName);
            }
            else
            {
                return string.Format("Column_{0}{1}", colName, moduleIndex + 1);
            }
        }
    }

    /// <summary>
    /// config info for a signal
    /// </summary>
    public class SignalCfg
    {
        /// <summary>
        /// Any attributes.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        /// <summary>
        /// Any elements.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] XElements;

        /// <summary>
        /// Gets or sets the internalname of the channel (could be 0:sCC, 0:sPCC,...,0:sPREH.A,1:sPREH.B,...)
        /// </summary>
        [XmlAttribute]
        public string internalName { get; set; }

        /// <summary>
        /// Gets or sets the physical name of the signal
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the physical quantity of the signal
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets if this signal should be transmitted or not
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the transformation factor
        /// </summary>
        public double Factor { get; set; }

        /// <summary>
        /// Gets or sets the physical unit of the measurement (might not be the same as the expected measurement for TCC (C or F)
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// default constructor
        /// </summary>
        private SignalCfg()
        {
        }

        /// <summary>
        /// Constructor creating a temperature signal for a temperature module
        /// </summary>
        /// <param name="temperatureModule">the temperature module configuration we base our temperature signal sensor config on</param>
        /// <param name="unit">the unit the temperature signal should report itself (hardcoded temp unit for TCC, hard coded Bar for TCC pressure channels</param>
        public SignalCfg(TemperatureModuleCfg temperatureModule, string unit)
        {
            string t = temperatureModule.internalName;
            int pos = t.IndexOf(':') + 1;
            // Inserts 's' after the first colon, so "1:PREH.B" becomes "1:sPREH.B". Without a
            // colon the 's' goes in front, giving "sCC".
            this.internalName = t.Substring(0, pos) + "s" + t.Substring(pos);
            this.Name = temperatureModule.Name + "_Temp";
            // Copied once at creation. Later changes to Installed do not update it. Type stays
            // unset.
            this.Enabled = temperatureModule.Installed;
            this.Factor = 1.0;
            this.Unit = unit;
        }
    }

    /// <summary>
    /// config info for a debug signal
    /// </summary>
    public class DebugChannelCfg
    {
        /// <summary>
        /// Any attributes.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        /// <summary>
        /// Any elements.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] XElements;

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets if this signal should be transmitted or not
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the module this monitor is of
        /// </summary>
        public int ModuleIndex { get; set; }

        /// <summary>
        /// Gets or sets the monitor
        /// </summary>
        public string Monitor { get; set; }

        /// <summary>
        /// Gets or sets the transformation factor
        /// </summary>
        public double Factor { get; set; }

        /// <summary>
        /// Gets or sets the physical unit of the measurement (might not be the same as the expected measurement for Heater (kW)
        /// </summary>
        public string Unit { get; set; }
    }

    /// <summary>
    /// config info for the debug options
    /// </summary>
    public class DebugCfg
    {
        /// <summary>
        /// Any attributes.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] XAttributes;

        /// <summary>
        /// Any elements.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] XElements;

        /// <summary>
        /// Gets or sets whether to dump performance data to the debug directory
        /// </summary>
        public bool DumpToFile { get; set; }

        /// <summary>
        /// Gets or sets whether to dump analog debug values
        /// </summary>
        public bool DumpAcquisitionData { get; set; }

        /// <summary>
        /// Gets or sets whether or not to keep old debug files
        /// </summary>
        public bool KeepDumpFiles { get; set; }

        /// <summary>
        /// Gets or sets the debug directory
        /// </summary>
        public string DumpDirectory { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to add control devices
        /// </summary>
        public bool AddControlDevices { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we want to output leakcalibration data
        /// </summary>
        public bool AddLeakCalibration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we want to output fan calibration data
        /// </summary>
        public bool AddFanCalibration { get; set; }
    }

    /// <summary>
    /// Using this class anyone can serialize an object, or deserialize one from a string.
    /// </summary>
    public static class XmlSerializerDeserializer
    {
        /// <summary>
        /// deserialize a stream into an instance of TClassType
        /// </summary>
        /// <typeparam name="TConfig">The instance type</typeparam>
        /// <param name="stream">the stream with the serialized code</param>
        /// <returns>The instance we deserialize to</returns>
        public static TConfig Deserialize<TConfig>(System.IO.Stream stream) where TConfig : class
        {
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TConfig));
            return xmlSerializer.Deserialize(stream) as TConfig;
        }

        /// <summary>
        /// deserialize a string into an instance of TClassType
        /// </summary>
        /// <typeparam name="TConfig">The instance type</typeparam>
        /// <param name="input">the serialized code to deserialize</param>
        /// <returns>The instance we deserialize to</returns>
        public static TConfig Deserialize<TConfig>(string input) where TConfig : class
        {
            // XmlSerializer throws on malformed input or an unexpected root element instead of
            // returning null.
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TConfig));
            System.IO.StringReader stringreader = new System.IO.StringReader(input);
            return xmlSerializer.Deserialize(stringreader) as TConfig;
        }

        /// <summary>
        /// Serialize the object
        /// </summary>
        /// <typeparam name="TConfig">The actual type of the object which should be converted</typeparam>
        /// <param name="config">The object which should be serialized</param>
        /// <returns>Serialize content</returns>
        public static string Serialize<TConfig>(TConfig config) where TConfig : class
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(TConfig));
            XmlWriterSettings settings = new XmlWriterSettings();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            // An empty prefix mapped to the empty namespace keeps the xsi and xsd declarations off
            // the root element.
            namespaces.Add(string.Empty, string.Empty);
            // No indentation, so the result is a single line.
            settings.Indent = false;
            XmlWriter writer = XmlWriter.Create(builder, settings);

            xmlSerializer.Serialize(writer, config, namespaces);

            return builder.ToString();
        }
    }
}
