using System;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;

namespace Brimerel.Vanquish.Pump.Modules
{
    /// <summary>
    /// Property class to set the target pressure for leak test.
    /// </summary>
    class LeakTestPressureProperty : Vanquish_PropertyDouble
    {
        private readonly double m_maxPressureInKPA;

        /// <summary>
        /// constructor of LeakTestPressureProperty
        /// 
        /// Because the max and min pressure of wellplate wash in LeakTest method can be different per model, we need to limit it from PumpDriverSivExtension.cs
        /// 
        /// </summary>
        /// <param name="property">The wrapped double property.</param>
        /// <param name="maxPressureInBar">The maximum pressure in bar.</param>
        public LeakTestPressureProperty(IDoubleProperty property, double maxPressureInBar) : base(property)
        {
            // Bar to kPa is times 100, less a 1000 kPa (10 bar) margin, so 500 bar gives a cap of
            // 49000 kPa.
            m_maxPressureInKPA = maxPressureInBar * 100 - 1000;
        }

        /// <summary>
        /// 
        /// For safety reason we should not allow to send the target pressure over the limit specified in LeakTestPressureProperty because the default limit is higher than what Acclaim XS wellplate wash can manage
        /// 
        /// </summary>
        /// <param name="value">The new target pressure.</param>
        public override void SendNewValue(double value)
        {
            if (m_CommLink != null && !string.IsNullOrEmpty(m_InternalName))
            {
                #region avoiding hard coding
                double modifiedpressure = (m_Factor * (value + m_Offset));
                if (m_useRounding)
                {
                    modifiedpressure = Math.Round(modifiedpressure, MidpointRounding.AwayFromZero);
                }
                // The floor is applied before the cap, so the cap wins when they conflict (a
                // maximum under 110 bar gives a cap below 10000 kPa).
                double roundingValue = Math.Max(modifiedpressure, 10000); // keep the minimum pressure 10000 kpa(100 bar)
                roundingValue = Math.Min(roundingValue, m_maxPressureInKPA);
                int numeric = Convert.ToInt32(roundingValue);

                if (m_IndexInList <= 0)
                {
                    VanquishCommPackage pLow = new VanquishCommPackage(m_InternalName, numeric, OnSetDoubleParameterCallback);
                    m_CommLink.TaskSend(pLow);
                }
                else
                {
                    // Leading commas put the value at position m_IndexInList of a comma-separated
                    // parameter, so index 2 with 12000 sends ",,12000".
                    string parameter = new string(',', m_IndexInList);
                    parameter += numeric.ToString(CultureInfo.InvariantCulture);
                    VanquishCommPackage pLow = new VanquishCommPackage(m_InternalName, parameter, OnSetDoubleParameterCallback);
                    m_CommLink.TaskSend(pLow);
                }
                #endregion
            }
            else
            {
                // Without a link or a name, the value is only stored locally; the limits above are
                // not applied.
                m_MyProperty.Update(value);
            }
        }
    }
}
