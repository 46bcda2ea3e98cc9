/*
 * Simulates a value that either moves linearly toward a setpoint at a fixed rate or jumps to it at
 * once, and reports whether the value lies inside a tolerance band. In ramp mode nothing runs in
 * the background: the value is recomputed from the wall-clock time elapsed since the last setpoint
 * change whenever GetCurrentValue or IsInTargetWindow is called. A new setpoint restarts the ramp
 * from the last stored value.
 */
using System;
using System.Xml.Serialization;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
    
namespace Mivotor.ELS2100Driver
{
    internal class RampGenerator
    {
        enum RampType
        {
            RampTypeRamp,           //Let the RampGenerator handle the Ramp duration
            RampTypeEdge            //Do not use a Ramp in this Element at all.
        }
        private double m_CurrentValue;
        private RampType m_RampType;
        private double m_StartValue;
        private double m_Velocity;
        private double m_NominalValue;
        private DateTime m_NominalValueSetTime;
        private double m_TargetWindow;
        private bool m_bActive = true;
        /// <summary>
        /// Velocity is in units per second; TargetWindow is the full width of the band, centred on
        /// the setpoint.
        /// </summary>
        public RampGenerator(double StartValue, double Velocity, double NominalValue, double TargetWindow)
        {
            m_RampType = RampType.RampTypeRamp;
            m_StartValue = StartValue;
            m_CurrentValue = StartValue;
            m_Velocity = Velocity;
            m_NominalValue = NominalValue;
            m_NominalValueSetTime = DateTime.Now; //is accurate enough.
            m_TargetWindow = TargetWindow;
        }
        /// <summary>
        /// Edge mode leaves velocity at zero and makes the value equal the setpoint at once.
        /// </summary>
        public RampGenerator(double NominalValue)
        {
            m_RampType = RampType.RampTypeEdge;
            m_TargetWindow = 0;
            m_CurrentValue = m_NominalValue = NominalValue;
        }
        public void SetNominalValue(double NominalValue)
        {
            if (m_RampType == RampType.RampTypeEdge)
            {
                m_CurrentValue = m_NominalValue = NominalValue;
            }
            else
            {
                // Uses the value last stored by GetCurrentValue, not one recomputed at this
                // moment.
                m_StartValue = m_CurrentValue;
                m_NominalValue = NominalValue;
                m_NominalValueSetTime = DateTime.Now; //is accurate enough.
            }
        }
        public bool IsInTargetWindow()
        {
            // An inactive generator always counts as being in the window.
            if (!IsActive)
            {
                return true;
            }
            double d = GetCurrentValue();
            // Half the window lies on each side, so a setpoint of 40 with a window of 2 accepts
            // values from 39 to 41.
            if ((d >= (m_NominalValue - m_TargetWindow/2)) &&
                (d <= (m_NominalValue + m_TargetWindow/2)))
            {
                return true;
            }
            return false;
        }
        public double GetCurrentValue()
        {
            // Once a ramp has been clamped to the setpoint, no further time calculation is done.
            if (m_NominalValue == m_CurrentValue)
            {
                return m_NominalValue;
            }

            // The ramp direction comes from comparing the setpoint with the stored value.
            if (m_NominalValue > m_CurrentValue)
            {
                TimeSpan t = DateTime.Now - m_NominalValueSetTime;
                // With a start of 20, a velocity of 0.5 and 10 s elapsed, this gives 25, which is
                // capped at the setpoint.
                double d = (t.TotalSeconds * m_Velocity) + m_StartValue;
                if (d > m_NominalValue)
                {
                    m_CurrentValue = m_NominalValue;
                }
                else
                {
                    m_CurrentValue = d;
                }
                return m_CurrentValue;
            }
            else
            {
                TimeSpan t = DateTime.Now - m_NominalValueSetTime;
                double d = m_StartValue - (t.TotalSeconds * m_Velocity);
                if (d < m_NominalValue)
                {
                    m_CurrentValue = m_NominalValue;
                }
                else
                {
                    m_CurrentValue = d;
                }
                return m_CurrentValue;
            }
        }
        public double CurrentValue
        {
            get { return m_CurrentValue; }
            // Setting this does not move the ramp start, so the next GetCurrentValue call still
            // computes from m_StartValue.
            set { m_CurrentValue = value; }
        }
        public bool IsActive
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }
    }
}
