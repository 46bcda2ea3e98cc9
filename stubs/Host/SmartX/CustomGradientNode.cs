// Stand-in for the host program's SmartX custom gradient node: a flow gradient for a pump's final flush, given as time:flow points.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.DeviceHelper;

namespace Host.SmartX
{
    public class CustomGradientNode : SettingsNode, ISmartXCustomGradientNode, ICustomGradientData
    {
        private readonly INumericProperty m_Flow;
        private readonly List<KeyValuePair<double, double>> m_Points = new List<KeyValuePair<double, double>>();

        public CustomGradientNode(string settingsId, ISymbol flowDevice, string displayName, IBaseMethod baseMethod)
            : base(settingsId, displayName, baseMethod)
        {
            m_Flow = GenericPump.GetFlowSymbol(flowDevice);
        }

        public ICustomGradientData GetGradientData()
        {
            return this;
        }

        /// <summary>The user's gradient, "MINUTES:FLOW,..." in the flow's unit.</summary>
        public void Set(string points)
        {
            m_Points.Clear();
            foreach (string point in points.Split(','))
            {
                string[] pair = point.Split(':');
                m_Points.Add(new KeyValuePair<double, double>(double.Parse(pair[0], CultureInfo.InvariantCulture), double.Parse(pair[1], CultureInfo.InvariantCulture)));
            }
        }

        public bool HasValidGradientSteps()
        {
            return m_Flow != null && m_Points.Count > 0;
        }

        public MethodTime GradientDuration
        {
            get { return m_Points.Count == 0 ? MethodTime.Zero : MethodTime.FromMinutes(m_Points.Max(p => p.Key)); }
        }

        public double? GetGradientFinalFlow(ISymbol flowSymbol)
        {
            return flowSymbol == m_Flow && m_Points.Count > 0 ? m_Points.OrderBy(p => p.Key).Last().Value : (double?)null;
        }

        public void DuplicateGradientFinalCondition(IEditSmartXMethod method, ITimeStep toTimeStep)
        {
            double? flow = GetGradientFinalFlow(m_Flow);
            if (flow.HasValue)
                method.AddPropertyStep(toTimeStep, m_Flow, flow.Value);
        }

        public void CreateSteps(IEditSmartXMethod method, IStage stage)
        {
            foreach (var point in m_Points.OrderBy(p => p.Key))
                method.AddPropertyStep(stage, MethodTime.FromMinutes(point.Key), m_Flow, point.Value);
        }

        public override string Describe()
        {
            return base.Describe() + (m_Points.Count == 0 ? " (no gradient)" : " = " + string.Join(",", m_Points.Select(p => p.Key.ToString(CultureInfo.InvariantCulture) + ":" + p.Value.ToString(CultureInfo.InvariantCulture))));
        }
    }
}
