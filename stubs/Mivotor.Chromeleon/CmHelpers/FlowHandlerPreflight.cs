// Stand-in for the host kit's CmHelpers preflight data of pump flow handlers: what a preflight found of each flow
// unit's program (flow and gradient ramps, curve settings), kept in the run context's custom data; the host's flow
// ramp handler writes the ramps, the time step and the solvent used, the driver its own flags.
using Mivotor.Chromeleon.Symbols;

namespace CmHelpers
{
    public class FlowHandlerPreflightData
    {
        public FlowHandlerPreflightData(int numberOfComponents)
        {
            m_gradientRamps = new RampSegment[numberOfComponents];
        }

        public RampSegment m_flowRamp;
        public RampSegment[] m_gradientRamps;
        public RetentionTime retTimeThisTimestep;
        public bool bCurveSetInThisPGM;
        public bool bCurveSetInThisTimestamp;
        public bool bTimestampWithoutCurveSetting;
        public bool bAtLeastOneSolventSetAtThisTimeStep;
        public int? nCurveSetAtThisTimeStep;
        public int noOfRamps;
        /// <summary>Solvent used per component (ml) from the program's start to m_UsedUntil (minutes).</summary>
        internal double[] m_Used;
        internal double m_UsedUntil;

        public bool AtLeastOneSolventSet
        {
            get
            {
                foreach (RampSegment r in m_gradientRamps)
                    if (r != null)
                        return true;
                return false;
            }
        }

        /// <summary>%A at a time: 100 less the other components.</summary>
        public double PercentAAt(RetentionTime time)
        {
            double rest = 0.0;
            for (int i = 1; i < m_gradientRamps.Length; i++)
                if (m_gradientRamps[i] != null)
                    rest += m_gradientRamps[i].ValueAt(time);
            return 100.0 - rest;
        }
    }

    public class HPGFlowHandlerPreflightData : FlowHandlerPreflightData
    {
        public HPGFlowHandlerPreflightData(int numberOfComponents)
            : base(numberOfComponents)
        {
        }
    }

    /// <summary>The run context's custom data of a pump: preflight data per flow unit, and the driver's own data per flow unit.</summary>
    public class FlowHandlerRunContext
    {
        private readonly FlowHandlerPreflightData[] m_Data;
        private readonly object[] m_CustomData = new object[3];

        public FlowHandlerRunContext(int numberOfComponents)
            : this(numberOfComponents, 2, false)
        {
        }

        protected FlowHandlerRunContext(int numberOfComponents, int numberOfFlowUnits, bool hpg)
        {
            m_Data = new FlowHandlerPreflightData[numberOfFlowUnits];
            for (int i = 0; i < numberOfFlowUnits; i++)
                m_Data[i] = hpg ? new HPGFlowHandlerPreflightData(numberOfComponents) : new FlowHandlerPreflightData(numberOfComponents);
        }

        public FlowHandlerPreflightData FlowHandlerPreflightData(int flowUnitIndex)
        {
            return flowUnitIndex >= 0 && flowUnitIndex < m_Data.Length ? m_Data[flowUnitIndex] : null;
        }

        public object CustomData(int flowIdx)
        {
            return flowIdx >= 0 && flowIdx < m_CustomData.Length ? m_CustomData[flowIdx] : null;
        }

        public void SetCustomData(int flowIdx, object data)
        {
            if (flowIdx >= 0 && flowIdx < m_CustomData.Length)
                m_CustomData[flowIdx] = data;
        }
    }

    public class HPGFlowHandlerRunContext : FlowHandlerRunContext
    {
        public HPGFlowHandlerRunContext(int numberOfSelectors, int numberOfChannels)
            : base(numberOfSelectors * numberOfChannels, 2, true)
        {
        }

        public HPGFlowHandlerPreflightData HPGFlowHandlerPreflightData(int flowUnitIndex)
        {
            return (HPGFlowHandlerPreflightData)FlowHandlerPreflightData(flowUnitIndex);
        }
    }
}
