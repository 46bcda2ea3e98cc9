/*
 * Builds a text list of the inject valve, column compartments and detectors that belong to the
 * fluidic path of the flow unit at devicePathOrigin, using the parsed model held by Data. The
 * constructor does all the work: it picks one of four fill strategies from the counts of flow
 * units and serial-numbered inject valves and, when there are several flow units, from the
 * detected Tandem or InverseGradient application. Each strategy appends DeviceListItem entries to
 * m_Items in injector, oven, detector order. GetList wraps the entries between StartItem and
 * EndItem, and ToString joins those lines with line breaks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Common.Utilities.FluidicsAnalyzer;
using Mivotor.Common.Utilities.FluidicsAnalyzer.Applications;

namespace Brimerel.Vanquish.Pump.FluidicModel
{
    internal class DeviceListBuilder
    {
        private readonly Data m_Data;
        private const string StartItem = "*";
        private const string EndItem = ",,,";
        private readonly List<DeviceListItem> m_Items = new List<DeviceListItem>();

        public DeviceListBuilder(Data data, string devicePathOrigin)
        {
            m_Data = data;

            var flowUnits = m_Data.Description.FlowUnits.ToArray();
            // Valves without a serial number are dropped here, so they can never become list
            // entries.
            var injectValves = m_Data.GetInjectValves().Where(i => !string.IsNullOrEmpty(i.SerialNumber)).ToArray();

            // With no serial-numbered inject valve, GetList returns only the start and end
            // markers.
            if (injectValves.Length == 0)
            {
                //no valve not valid fluidic hook up
                return;
            }

            // Standard case: exactly one flow unit and one inject valve, and that flow unit is at
            // the caller's device path. The path comparison is case-sensitive.
            if (flowUnits.Length == 1 && injectValves.Length ==1 && flowUnits[0].DevicePath.Equals(devicePathOrigin, StringComparison.InvariantCulture))
            {
                FillItemsStandard(injectValves[0]);
                return;
            }
            // The special layouts apply only when this device is the analytical pump of the
            // detected application. Tandem is tried first, so a description that matches both is
            // filled as Tandem.
            if (flowUnits.Length > 1 && injectValves.Length == 1)
            {
                var tandem = m_Data.DetectApplication("Tandem") as TandemInfo;
                if (tandem != null && tandem.AnalyticalPumpFlowUnit.DevicePath.Equals(devicePathOrigin, StringComparison.InvariantCulture))
                {
                    FillItemsTandem(injectValves[0], tandem);
                    return;
                }

                var invGrad = m_Data.DetectApplication("InverseGradient") as InverseGradientInfo;
                if (invGrad != null && invGrad.AnalyticalPumpFlowUnit.DevicePath.Equals(devicePathOrigin, StringComparison.InvariantCulture))
                {
                    FillItemsInvGrad(injectValves[0], invGrad);
                    return;
                }

            }

            // Reached whenever no special case returned, for example one flow unit with several
            // inject valves, or a special layout in which this device is not the analytical pump.
            FillItemsGeneric(injectValves, devicePathOrigin);
        }

        private void FillItemsStandard(IValve injectValve)
        {
            AddInjectValve(injectValve);
            AddAllColumnCompartments();
            AddAllDetectors(injectValve);
        }

        private void FillItemsTandem(IValve injectValve,TandemInfo tandemInfo)
        {
            AddInjectValve(injectValve);

            var analyzer = new FluidicsAnalyzer(m_Data.Description);

            // The pre-column valve is the first two-state valve, other than the inject valve, that
            // is reachable both from the inject valve and from the reconditioning pump's outlet.
            var preColumnValve = m_Data.Description.Valves.FirstOrDefault(v=> v!= injectValve && v.States.Count()==2 && analyzer.HasPathBetween(injectValve,v) && analyzer.HasPathBetween(tandemInfo.ReconditioningPumpFlowUnit.OutPort, v));
            if (preColumnValve == null)
            {
                // Without such a valve, every target oven is listed, as in the standard case.
                AddAllColumnCompartments();
            }
            else
            {
                // Only target ovens whose serial number equals the valve's are added; if none
                // matches, the list gets no oven entry at all.
                foreach (var column in m_Data.Description.Ovens.Where(o => o.Origin == OriginClass.Target && o.SerialNumber == preColumnValve.SerialNumber))
                {
                    m_Items.Add(new DeviceListItem
                    {
                        SerialNumber = column.SerialNumber,
                        TokenPrefix = (column.FirmwareToken != null ? column.FirmwareToken.Prefix : null),
                        FunctionCode = DeviceListItem.FunctionCodeOven,
                        PortIndex = 1
                    });
                }
            }
            AddAllDetectors(injectValve);
        }

        private void FillItemsInvGrad(IValve injectValve, InverseGradientInfo invGradInfo)
        {
            AddInjectValve(injectValve);

            AddAllColumnCompartments();

            var analyzer = new FluidicsAnalyzer(m_Data.Description);

            // A detector is kept only if it is reachable from the inject valve and not reachable
            // from the inverse-gradient flow unit's outlet. Unlike AddAllDetectors, nothing falls
            // back when this filter leaves no detector.
            foreach (var detector in m_Data.Description.Detectors.Where(d => d.Origin == OriginClass.Target && analyzer.HasPathBetween(injectValve, d.InPort) && !analyzer.HasPathBetween(invGradInfo.InverseGradientFlowUnit.OutPort, d.InPort)))
            {
                m_Items.Add(new DeviceListItem
                {
                    SerialNumber = detector.SerialNumber,
                    TokenPrefix = (detector.FirmwareToken != null ? detector.FirmwareToken.Prefix : null),
                    FunctionCode = DeviceListItem.FunctionCodeDetector,
                    PortIndex = 1
                });
            }
        }

        private void FillItemsGeneric(IEnumerable<IValve> injectValves, string devicePathOrigin)
        {
            // Without a flow unit at the caller's path, nothing is added.
            var flowUnit = m_Data.Description.FlowUnits.FirstOrDefault(f => f.DevicePath.Equals(devicePathOrigin, StringComparison.InvariantCulture));
            if (flowUnit == null)
            {
                //no flow unit, not valid
                return;
            }
            var analyzer = new FluidicsAnalyzer(m_Data.Description);
            // Exactly one inject valve must be reachable from this flow unit's outlet. For
            // example, two valves both fed by this pump give a Count of 2 and an early return with
            // an empty list.
            var validInjectValves = injectValves.Where(v => analyzer.HasPathBetween(flowUnit.OutPort, v)).ToList();
            if (validInjectValves.Count != 1)
            {
                return;
            }
            var validInjectValve = validInjectValves.First();
            AddInjectValve(validInjectValve);
            AddAllColumnCompartments();
            AddAllDetectors(validInjectValve);
        }

        private void AddInjectValve(IValve injectValve)
        {
            m_Items.Add(new DeviceListItem
            {
                SerialNumber = injectValve.SerialNumber,
                TokenPrefix = (injectValve.FirmwareToken != null ? injectValve.FirmwareToken.Prefix : null),
                FunctionCode = DeviceListItem.FunctionCodeInjector,
                PortIndex = 1
            });
        }

        private void AddAllColumnCompartments()
        {
            // Every oven with Origin Target is added, whether or not it is fluidically connected.
            foreach (var column in m_Data.Description.Ovens.Where(o => o.Origin == OriginClass.Target))
            {
                m_Items.Add(new DeviceListItem
                {
                    SerialNumber = column.SerialNumber,
                    TokenPrefix = (column.FirmwareToken != null ? column.FirmwareToken.Prefix : null),
                    FunctionCode = DeviceListItem.FunctionCodeOven,
                    PortIndex = 1
                });
            }
        }

        private void AddAllDetectors(IValve injectValve)
        {
            var analyzer = new FluidicsAnalyzer(m_Data.Description);
            // Detectors reachable from the inject valve are preferred. If none is reachable, every
            // target detector is added instead.
            var validDetectors = m_Data.Description.Detectors.Where(d => d.Origin == OriginClass.Target && analyzer.HasPathBetween(injectValve, d.InPort)).ToList();
            if (!validDetectors.Any())
            {
                validDetectors =
                    m_Data.Description.Detectors.Where(d => d.Origin == OriginClass.Target).ToList();
            }
            foreach (var detector in validDetectors)
            {
                m_Items.Add(new DeviceListItem
                {
                    SerialNumber = detector.SerialNumber,
                    TokenPrefix = (detector.FirmwareToken != null ? detector.FirmwareToken.Prefix : null),
                    FunctionCode = DeviceListItem.FunctionCodeDetector,
                    PortIndex = 1
                });
            }
        }

        /// <summary>
        /// Builds a new list on each call: StartItem, one formatted line per entry in insertion
        /// order, then EndItem. One valve and one detector give four lines.
        /// </summary>
        public IEnumerable<string> GetList()
        {

            var result = new List<string>();
            result.Add(StartItem);
            foreach (var item in m_Items)
            {
                result.Add(item.ToString());
            }
            result.Add(EndItem);
            return result;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var line in GetList())
            {
                builder.AppendLine(line);
            }
            return builder.ToString();
        }

        /// <summary>
        /// One list entry. Every caller in this builder sets PortIndex to 1.
        /// </summary>
        private class DeviceListItem
        {
            public const char FunctionCodeInjector = 'i';
            public const char FunctionCodeOven = 'o';
            public const char FunctionCodeDetector = 'd';

            public string SerialNumber { get; set; }
            public string TokenPrefix { get; set; }
            public char FunctionCode { get; set; }
            public int PortIndex { get; set; }
            public override string ToString()
            {
                // Text fields are quoted. A missing token prefix leaves the second field empty:
                // serial S, code d, port 1 give "S",,"d",1, and with prefix P the line is
                // "S","P","d",1.
                var result =  string.IsNullOrEmpty(TokenPrefix)
                    ? string.Format(CultureInfo.InvariantCulture, "\"{0}\",,\"{1}\",{2:d}", SerialNumber, FunctionCode, PortIndex)
                    : string.Format(CultureInfo.InvariantCulture, "\"{0}\",\"{1}\",\"{2}\",{3:d}", SerialNumber, TokenPrefix, FunctionCode, PortIndex);
                return result;
            }
        }
    }
}
