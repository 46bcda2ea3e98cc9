/*
 * Builds the plain-text configuration report for a pump from the parsed configuration, appending
 * tab-indented lines section by section into one StringBuilder. BuildConfigurationReport calls the
 * section writers in a fixed order: general, pump, flow unit one, flow unit two only for the DGP
 * type, then signals, relays and inputs. Each flow unit section passes its device limits and
 * solvents XML nodes to the flow/pressure and solvents controls, which append their own lines at
 * the same indentation. The text comes from resource strings used as format patterns, and most
 * values are read from the parser, with a default wherever a parameter is read.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Text;
using System.Xml;
using GalleVan.LC200Series.PelvaZa;
using Brimerel.Vanquish.Pump;
using Brimerel.Vanquish.Utils;
using Mivotor.Chromeleon.DDK;

namespace Brimerel.Vanquish.Config
{
    internal class PumpVanquish_ReportGenerator
    {
        /// <summary>
        /// cfgFlowUnitInternalName maps a flow unit index to the parser's internal device name. It
        /// needs one entry, or two when the pump type is DGP, because both flow unit sections index
        /// into it. The references are stored rather than copied, so the report reflects the parser
        /// and controls as they are when BuildConfigurationReport runs.
        /// </summary>
        public PumpVanquish_ReportGenerator(VanquishPump_ConfigurationParser configParser, CfgPumpType pumpType, string[] cfgFlowUnitInternalName,
          FlowPressLimitsCtrl flowPressCtrl, PumpConfigSolventsCtrl solventCtrl, IInstrumentInfo instrumentList)
        {
            m_pumpType = pumpType;
            m_cfgFlowUnitInternalName = cfgFlowUnitInternalName;
            m_ConfigurationParser = configParser;
            m_flowPressCtrl = flowPressCtrl;
            m_solventCtrl = solventCtrl;
            // store it away for later use
            m_instrumentList = instrumentList;
            // Re-check the parser
            XmlDocument xmlDocument = new XmlDocument();
            // LoadXml throws XmlException if the parser's XML is not well-formed, so a broken
            // configuration stops construction here; the parsed document itself is not kept.
            xmlDocument.LoadXml(configParser.XML);
            // Create a ResourceManager so that later the strings can be used
            m_resManager = new ResourceManager("Brimerel.Vanquish.Config.Properties.Resources", GetType().Assembly);
        }

        /// <summary>
        /// Generates the XML string for a configuration report.
        /// The string is canonical, which means it is text only and follows a predefined layout.
        ///<code>
        ///	<?xml version="1.0" ?>
        ///	<condev_report type="1">
        ///	   <item>[TITLE OF ITEM]</item>
        ///	   <item>    [Property description],[Property value]</item>
        ///	   <item>[TITLE OF ITEM]</item>
        ///	   <item>    [Property description],[Property value]</item>
        ///	   <item>    [Property description] (Countable)[SubProperty Description],[SubProperty Value]</item>
        ///	   <item>    [Property description] (Countable)[SubProperty Description],[SubProperty Value]</item>
        ///	</condev_report>
        ///</code>
        /// <returns>the XML string which should be written to an XML document</returns>
        public string BuildConfigurationReport()
        {
            Trace.WriteLine("Generating a configuration report string");
            // The capacity of 10000 characters only presizes the buffer; a longer report still
            // grows it.
            StringBuilder configReport = new StringBuilder(10000);

            GenerateGeneralSection(configReport);
            GeneratePumpSection(configReport);
            GenerateFlowmeterSection(configReport);
            GenerateFlowUnitSection(configReport, 0);
            // Only the DGP type has a second flow unit, which is index 1 of the internal names.
            if (HasSecondFlowUnit)
            {
                GenerateFlowUnitSection(configReport, 1);
            }
            GenerateSignalsSection(configReport);
            GenerateRelaysSection(configReport);
            GenerateInputsSection(configReport);
            return (configReport.ToString());
        }

        void GenerateGeneralSection(StringBuilder configReport)
        {
            //--General--
            configReport.AppendLine(string.Format("\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportDeviceNameMain,
                                                   m_ConfigurationParser.GetDeviceName("MainDevice")));
            // The USB address line is written only when the device is not in demo mode; the
            // address falls back to an empty string.
            if (m_ConfigurationParser.IsDemoMode)
            {
                configReport.AppendLine("\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportSimulationModeOn);
            }
            else
            {
                configReport.AppendLine("\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportSimulationModeOff);
                configReport.AppendLine(string.Format("\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportUsbAddress,
                                                       m_ConfigurationParser.CommunicationParameter("Address", "")));
            }
        }

        void GeneratePumpSection(StringBuilder configReport)
        {
            //--Pump--
            configReport.AppendLine(string.Format("\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportUsedPump));
            configReport.AppendLine(string.Format("\t\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportType,
                                                   m_ConfigurationParser.DeviceParameter("MainDevice", "Subtype", Brimerel.Vanquish.Config.Properties.Resources.Unknown)));

            // Bottle sharing is reported only for the DGP type.
            if (m_pumpType == CfgPumpType.DGP)
            {
                // Both flags are read as text, with "true" passed as the default, and then parsed
                // with bool.Parse. That call accepts only "true" or "false" in any letter case and
                // throws FormatException for anything else.
                bool hasSharedEluentBottles = bool.Parse(Convert.ToString(m_ConfigurationParser.DeviceParameter("MainDevice", "ShareEluentBottles", "true")));
                bool hasSharedWasteBottle = bool.Parse(Convert.ToString(m_ConfigurationParser.DeviceParameter("MainDevice", "ShareWasteBottles", "true")));
                configReport.AppendLine(string.Format("\t\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportSharedEluentBottles,
                                                       hasSharedEluentBottles ? Brimerel.Vanquish.Config.Properties.Resources.ReportYes : Brimerel.Vanquish.Config.Properties.Resources.ReportNo));
                configReport.AppendLine(string.Format("\t\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportSharedWasteBottle,
                                                       hasSharedWasteBottle ? Brimerel.Vanquish.Config.Properties.Resources.ReportYes : Brimerel.Vanquish.Config.Properties.Resources.ReportNo));
            }
        }

        void GenerateFlowUnitSection(StringBuilder configReport, int idx)
        {
            //--Flow unit <idx>--
            if (HasSecondFlowUnit)
            {
                configReport.AppendLine(string.Format("\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportFlowUnitNumber, idx + 1));
            }
            else
            {
                configReport.AppendLine(string.Format("\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportFlowUnit));
            }


            configReport.AppendLine(string.Format("\t\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportDeviceName,
                m_ConfigurationParser.GetDeviceName(m_cfgFlowUnitInternalName[idx])));

            // The instrument assignment is reported only for the DGP type, and only when the
            // parameter is non-zero and the name lookup returns non-empty text.
            if (HasSecondFlowUnit)
            {
                int instruments = m_ConfigurationParser.IntDeviceParameter(m_cfgFlowUnitInternalName[idx], "Instruments", 0);
                if (instruments != 0) // Device is not a plugin
                {
                    string instrumentName = m_instrumentList.GetInstrumentName((Mivotor.Chromeleon.DDK.InstrumentID)instruments);
                    if (!string.IsNullOrEmpty(instrumentName))
                    {
                        configReport.AppendLine(string.Format("\t\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportInstrumentList, instrumentName));
                    }
                }
            }
            // The purge node text is expected in the form first\second. For example, "X\Y" splits
            // into "X" and "Y", which fill the two placeholders of the purge line.
            XmlNode purgeNode = m_ConfigurationParser.GetPurgePortNode(m_cfgFlowUnitInternalName[idx]);
            if ((purgeNode != null) && !string.IsNullOrEmpty(purgeNode.InnerText))
            {
                string[] valveDescription = purgeNode.InnerText.Split(new char[] { '\\' });
                // Text with no backslash, or with more than one, writes neither the purge line nor
                // the none line, so the purge information is left out of the report.
                if ((valveDescription != null) && (valveDescription.Length == 2))
                {
                    configReport.AppendLine(string.Format("\t\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportPurgeViaSampler, valveDescription[0], valveDescription[1]));
                }
            }
            else
            {
                // The none line is written only when the node is missing or its text is empty.
                configReport.AppendLine(string.Format("\t\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportPurgeViaSamplerNone));
            }
            // Limits and then solvents are appended after the purge line, one indent level deeper
            // than the flow unit heading.
            GenerateLimitsSection(configReport, idx);
            GenerateSolventSection(configReport, idx);
        }

        /// <summary>
        /// The controls write the lines themselves, given the shared builder, the indent prefix and
        /// the flow unit's XML node.
        /// </summary>
        void GenerateLimitsSection(StringBuilder configReport, int idx)
        {
            XmlNode deviceLimitNode = m_ConfigurationParser.GetDeviceLimitsNode(m_cfgFlowUnitInternalName[idx]);
            m_flowPressCtrl.GenerateReport(configReport, "\t\t\t", deviceLimitNode);
        }

        void GenerateSolventSection(StringBuilder configReport, int idx)
        {
            XmlNode deviceSolventsNode = m_ConfigurationParser.GetDeviceSolventsNode(m_cfgFlowUnitInternalName[idx]);
            m_solventCtrl.GenerateReport(configReport, "\t\t\t", deviceSolventsNode);
        }

        void GenerateFlowmeterSection(StringBuilder configReport)
        {
            // no flow meter
        }

        void GenerateSignalsSection(StringBuilder configReport)
        {
            //--Signals--
            configReport.AppendLine("\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportUsedSignals);
            // Convert.ToString on the enum gives its member name, such as "DGP" or "LPG", and that
            // name selects the channel list for this pump type.
            foreach (XmlNode element in m_ConfigurationParser.GetChannelNodeList(Convert.ToString(m_pumpType)))
            {
                string name = m_ConfigurationParser.NodeParameter(element, "Name", "");
                // A signal is listed only if its Enabled flag is set, with false as the default,
                // and it is not hidden; any signal that is skipped is traced by name instead.
                if (m_ConfigurationParser.FlagNodeParameter(element, "Enabled", false))
                {
                    if (!m_ConfigurationParser.IsHidden(element))
                    {
                        configReport.AppendLine("\t\t\t" + name);
                        configReport.AppendLine(string.Format("\t\t\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportType,
                                                               m_ConfigurationParser.NodeParameter(element, "Type", "")));
                        // The factor defaults to 1.0 and is formatted by string.Format using the
                        // current culture.
                        configReport.AppendLine(string.Format("\t\t\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportFactor,
                                                               m_ConfigurationParser.DoubleNodeParameter(element, "Factor", 1.0)));
                    }
                    else
                    {
                        Trace.WriteLine("Signal: " + name + " is marked hidden - so skipped");
                    }
                }
                else
                {
                    Trace.WriteLine("Signal: " + name + " is disabled - so skipped");
                }
            }
        }

        void GenerateRelaysSection(StringBuilder configReport)
        {
            //--Relays--
            configReport.AppendLine("\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportUsedRelays);
            // Relays go through the same enabled and not-hidden filter as signals, but only their
            // names are listed.
            foreach (XmlNode element in m_ConfigurationParser.GetRelayNodeList())
            {
                string name = m_ConfigurationParser.NodeParameter(element, "Name", "");
                if (m_ConfigurationParser.FlagNodeParameter(element, "Enabled", false))
                {
                    if (!m_ConfigurationParser.IsHidden(element))
                    {
                        configReport.AppendLine("\t\t\t" + name);
                    }
                    else
                    {
                        Trace.WriteLine("Relay: " + name + " is marked hidden - so skipped");
                    }
                }
                else
                {
                    Trace.WriteLine("Relay: " + name + " is disabled - so skipped");
                }
            }
        }

        void GenerateInputsSection(StringBuilder configReport)
        {
            //--Inputs--
            configReport.AppendLine("\t\t" + Brimerel.Vanquish.Config.Properties.Resources.ReportUsedInputs);
            // Inputs use the same filter and list only their names; the Trace messages include the
            // name even when it is empty.
            foreach (XmlNode element in m_ConfigurationParser.GetInputNodeList())
            {
                string name = m_ConfigurationParser.NodeParameter(element, "Name", "");
                if (m_ConfigurationParser.FlagNodeParameter(element, "Enabled", false))
                {
                    if (!m_ConfigurationParser.IsHidden(element))
                    {
                        configReport.AppendLine("\t\t\t" + name);
                    }
                    else
                    {
                        Trace.WriteLine("Input: " + name + " is marked hidden - so skipped");
                    }
                }
                else
                {
                    Trace.WriteLine("Input: " + name + " is disabled - so skipped");
                }
            }
        }

        VanquishPump_ConfigurationParser m_ConfigurationParser;
        ResourceManager m_resManager;
        FlowPressLimitsCtrl m_flowPressCtrl;
        PumpConfigSolventsCtrl m_solventCtrl;

        CfgPumpType m_pumpType;
        /// <summary>
        /// Indexed by flow unit number; entry 1 is read only for the DGP type.
        /// </summary>
        private string[] m_cfgFlowUnitInternalName;
        private IInstrumentInfo m_instrumentList;

        /// <summary>
        /// Depends only on the pump type, so it controls both the second flow unit section and the
        /// numbered headings.
        /// </summary>
        private bool HasSecondFlowUnit
        {
            get
            {
                return (m_pumpType == CfgPumpType.DGP);
            }
        }
    }
}
