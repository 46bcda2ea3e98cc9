namespace Brimerel.Vanquish.Pump
{
    #region USINGS
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Mivotor.Chromeleon.Symbols;

    #endregion

    // Keep SA off due to the published analysis bug https://github.com/DotNetAnalyzers/StyleCopAnalyzers/issues/2722
    #pragma warning disable SA1201

    /// <summary>
    /// Class for supporting miscellaneous constants and types. If you create a state value getter that needs to iterate over 
    /// all MEP values, have it return an instance of VanquishPump_MSPData. This 'value-type' includes the index inside the 
    /// MEP data array and some information used for formatting (e.g. if the values is a time or an enum value).
    /// </summary>
    internal struct VanquishPump_MEPData
    {
        #region MEMBERS
        /// <summary>
        /// Each instance formats in exactly one mode, fixed by the constructor used: time, enum
        /// name, or scaled number.
        /// </summary>
        private int m_idxInList;
        private string m_parameterName;
        private double m_factor;
        private string m_unit;

        private bool m_isTime;
        private Type m_type;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Constructor to initialize MEP info for a data structure entry. This constructor allows to mark a value as representing a time
        /// and must be used in this case. The DWORD value representing a time must specified in this context in 0.01 seconds units.
        /// </summary>
        /// <param name="name">Display name of MEP element for use in audit trail.</param>
        /// <param name="idx">Index of the MEP element in the internal MEP array.</param>
        /// <param name="isTime">Controls whether to format the value as a time or not.</param>
        internal VanquishPump_MEPData(string name, int idx, bool isTime)
        {
            m_idxInList = idx;
            m_parameterName = name;
            m_isTime = isTime;

            m_factor = 1;
            m_unit = string.Empty;
            m_type = null;
        }

        /// <summary>
        /// Constructor to initialize MEP info for a data structure entry. This constructor specifies a conversion factor from the driver's
        /// internal unit to the one that should be show in the audit trail for display purposes. This conversion is only relevant for the
        /// GumTree audit trail formatting but not for the Chromeleon driver's audit trail section in the report.
        /// </summary>
        /// <param name="name">Display name of MEP element for use in audit trail.</param>
        /// <param name="idx">Index of the MEP element in the internal MEP array.</param>
        /// <param name="factor">Display conversion factor from the driver's internal unit to the target unit.</param>
        /// <param name="unit">Unit text to display after the name of the property, e.g. 'flow <i>ml/min</i>'.</param>
        internal VanquishPump_MEPData(string name, int idx, double factor, string unit)
        {
            m_idxInList = idx;
            m_parameterName = name;
            m_isTime = false;
            m_factor = factor;
            m_unit = unit;

            m_type = null;
        }

        /// <summary>
        /// Constructor to initialize MEP info for a data structure entry. This constructor specifies a conversion Enum type to be queried when
        /// displaying the actual value of this property in the audit trail.
        /// </summary>
        /// <param name="name">Display name of MEP element for use in audit trail.</param>
        /// <param name="idx">Index of the MEP element in the internal MEP array.</param>
        /// <param name="enumType">An Enum type that is used to convert (cast) the DWORD MEP value to a human-readable string for display in the audit trail.</param>
        internal VanquishPump_MEPData(string name, int idx, Type enumType)
        {
            m_idxInList = idx;
            m_parameterName = name;
            m_isTime = false;
            m_factor = 1.0;
            m_unit = "";

            m_type = enumType;
        }
        #endregion

        #region PROPERTIES
        internal int IndexInMEPList
        {
            get { return m_idxInList; }
        }

        internal bool HasEnum
        {
            get
            {
                // True only for instances built with the enum constructor and a non-null type.
                return (m_type != null);
            }
        }
        #endregion

        #region METHODS
        internal string GetEnum(int value)
        {
            // Enum.IsDefined throws if m_type is not an enum or its underlying type is not int, so
            // the enum constructor needs an int-based enum. An undefined value, including a
            // combination of flag values, yields an empty string. That gives a line like "Mode = "
            // with nothing after it.
            if ((m_type != null) && Enum.IsDefined(m_type, value))
            {
                return Enum.GetName(m_type, value);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a string for use in the audit trail. The string includes the name of the parameter (that was provided in the constructor)
        /// and the MEP parameter's value (also converted if specified in the constructor).
        /// </summary>
        /// <param name="value">The DWORD version of the MEP value to display in the audit trail.</param>
        /// <returns>Formatted string to be used in audit trail.</returns>
        internal string GetAuditLine(int value)
        {
            string returnString = "";

            // A time format like "yyyy-MM-dd HH:mm:ss.FFF" must be used. The source time data is a double since
            //   it only will hold seconds, not the concrete day since it's from a relative reference (too large). 
            if (m_isTime)
            {
                // The time format takes precedence over the enum and the factor. The time
                // constructor leaves factor 1 and no type, so passing isTime false there gives a
                // plain integer line.
                returnString = string.Format("{0} = {1}", m_parameterName, Vanquish.Utils.VanquishUtilities.GetDateFormatFromReferenceSeconds(value));
            }
            else if (m_type != null)
            {
                returnString = string.Format("{0} = {1}", m_parameterName, this.GetEnum(value));
            }
            else
            {
                // A factor of exactly 1 prints the raw integer without the unit, even if a unit
                // was given.
                if (m_factor == 1)
                {
                    returnString = string.Format("{0} = {1:d}", m_parameterName, value);
                }
                else
                {
                    // Divides the raw value by the factor and prints three decimals in the current
                    // culture. For example, value 1500 with factor 1000 and unit "ml/min" gives
                    // "Flow = 1.500 ml/min".
                    returnString = string.Format("{0} = {1:f3} {2}", m_parameterName, (Convert.ToDouble(value) / m_factor), m_unit);
                }
            }

            return returnString;
        }
        #endregion
    }

    /// <summary>
    /// This helper class is required for locating parameter values from certain sources when a user logs in to LRC and the PGM times are shifted to t<0. It handles
    /// the PGM entries that are to be considered and those that must be ignored due to missing SIMULATERUN flag on the pump node and current time still < 0.0.
    /// </summary>

    /* Again, disabled SA due to wrongly shown error in several lines within this class: https://github.com/DotNetAnalyzers/StyleCopAnalyzers/issues/2722 */
    #pragma warning disable SA1009
    [SuppressMessage("Layout", "SA1025:Code should not contain multiple whitespace in a row", Justification = "Currently needed due to open discussion in SA releases: https://github.com/DotNetAnalyzers/StyleCopAnalyzers/issues/2722")]
    internal class RunContextInfo
    {
        #region MEMBERS
        private IRunContext m_runC;
        /// <summary>
        /// Both hold Retention.HundredthSeconds values, so 150 means 1.5 seconds.
        /// </summary>
        int? m_pgmStart = null,
              m_pgmEnd = null;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor. Retrieves the (earliest and latest) PGM positions from the PGM.
        /// </summary>
        /// <param name="rc">The current run context.</param>
        public RunContextInfo(IRunContext rc)
        {
            m_runC = rc;

            // The bounds are computed only here, so they describe the program as it stood when
            // this object was created.
            DeterminePGMTimes();
        }
        #endregion

        #region PROPERTIES
        internal int? PGMStartTime
        {
            get { return m_pgmStart; }
        }
        internal int? PGMEndTime
        {
            get { return m_pgmEnd; }
        }
        #endregion

        #region METHODS
        private void DeterminePGMTimes()
        {
            // Both bounds stay null when there is no run context or no step has a retention other
            // than int.MinValue.
            m_pgmStart = null;
            m_pgmEnd = null;

            // determine whether we're in an early login situation by scanning the PGM for its earliest and latest timestamp
            if (m_runC != null)
            {
                foreach (IProgramStep step in m_runC.ProgramSteps)
                {
                    if (step.Retention.HundredthSeconds != int.MinValue)
                    {
                        // Steps with a retention of int.MinValue are skipped, so initial steps
                        // never set either bound. A step that lowers the start takes the continue
                        // below and sets the end only while it is still null, so the first timed
                        // step sets both bounds. For steps at 0, 100 and 200 the
                        // result is start 0 and end 200.
                        if ((m_pgmStart == null) || (step.Retention.HundredthSeconds < m_pgmStart) ||
                            (m_pgmEnd == null) || (step.Retention.HundredthSeconds > m_pgmEnd))
                        {
                            if ((m_pgmStart == null) || (step.Retention.HundredthSeconds < m_pgmStart))
                            {
                                // we have an earliest entry (might be < 0.0)
                                m_pgmStart = step.Retention.HundredthSeconds;
                                if (m_pgmEnd == null)
                                    m_pgmEnd = step.Retention.HundredthSeconds;
                                continue;
                            }

                            if ((m_pgmEnd == null) || (step.Retention.HundredthSeconds > m_pgmEnd))
                            {
                                // we have a (new) latest entry
                                m_pgmEnd = step.Retention.HundredthSeconds;
                            }
                        }
                    }
                }
            }
        }

        public int? GetIntParameterFromPGM(IIntProperty prop)
        {
            // get value(s) of given parameters from PGM, but only those value(s) we are interested in: w.r.t. time (only those from the past, incl. entries < 0.0) and SIMULATERUN state
            if ((m_runC == null) || (prop == null))
                return null;

            int? value = null;
            int? timeOfValue = null;

            // load PGM and try to find target value:
            foreach (IProgramStep step in m_runC.ProgramSteps)
            {
                // Only assignment steps take part in the time tracking; ramp and other steps are
                // ignored entirely.
                if (step is IPropertyAssignmentStep)
                {
                    IIntProperty propTemp = (step as IPropertyAssignmentStep).Property as IIntProperty;
                    IIntPropertyValue propValue = (step as IPropertyAssignmentStep).Value as IIntPropertyValue;

                    // consider step values from past times (NOTE: the PGM's entries might have times < 0 !)
                    // (NOTE:  step.Retention.HundredthSeconds == int.MinValue for an "initial" step)
                    if (step.Retention.HundredthSeconds != int.MinValue)
                    {
                        // note the time of this program step if it is the latest processed so far
                        if (timeOfValue != null)
                        {
                            int? test = timeOfValue;
                            // The scan stops at the first timed assignment step whose time is
                            // below the previous one, before that step's value is read. Only the
                            // leading run of non-decreasing times counts, and equal times do not
                            // stop it. For assignments at 0, 100 and 50, only the first two are
                            // considered.
                            if (test > step.Retention.HundredthSeconds)
                                break;
                        }
                        timeOfValue = step.Retention.HundredthSeconds;
                    }

                    // Properties are matched by reference. A later match overwrites an earlier
                    // one, so the result is the last assignment to prop within the scanned range.
                    // The result is null when there is no match or the value is not an int value.
                    if ((propValue != null) && (propTemp == prop))
                    {
                        value = propValue.Value;
                    }
                }
            }

            return value;
        }
        
        public int? GetRelevantRunParameterInt(IIntProperty prop)
        {
            // when executing a run, certain parameters can be set instantaneously (i.e. not through PGM events but set updated at the time the method (here: the prop.Value) is loaded. 
            // So we query the PGM to honour changes in post-login modifications, and, if no related entry was found, use the value given from the prop symbol directly (which can not be altered post login) 
            // but only if the SIMULATE_RUN flag is NOT set (e.g. early login situation!)
            int? value = GetIntParameterFromPGM(prop);
            if (value == null)
            {
                if (prop != null)
                {
                    // The symbol's own value is used only when the program gives no value for prop
                    // and IsReadyCheck is true; otherwise the result stays null. A value found in
                    // the program always takes precedence over prop.Value.
                    if ((prop.Value != null) && (m_runC != null) && (m_runC.IsReadyCheck == true))
                    {
                        value = prop.Value;
                    }
                }
            }

            return value;
        }

        public double? GetDoubleParameterFromPGM(IDoubleProperty prop)
        {
            // get value(s) of given parameters from PGM, but only those value(s) we are interested in: w.r.t. time (only those from the past, incl. entries < 0.0) and SIMULATE_RUN state
            if ((m_runC == null) || (prop == null))
                return null;

            double? value = null;
            int? timeOfValue = null;

            // load PGM and try to find target value:
            foreach (IProgramStep step in m_runC.ProgramSteps)
            {
                if (step is IPropertyAssignmentStep)
                {
                    IDoubleProperty propTemp = (step as IPropertyAssignmentStep).Property as IDoubleProperty;
                    IDoublePropertyValue propValue = (step as IPropertyAssignmentStep).Value as IDoublePropertyValue;

                    // consider step values from past times (NOTE: the PGM's entries might have times < 0 !)
                    if (step.Retention.HundredthSeconds != int.MinValue)
                    {
                        // note the time of this program step if it is the latest processed so far
                        if (timeOfValue != null)
                        {
                            int? test = timeOfValue;
                            // Same stopping rule as GetIntParameterFromPGM: the first decrease in
                            // step time ends the scan.
                            if (test > step.Retention.HundredthSeconds)
                                break;
                        }
                        timeOfValue = step.Retention.HundredthSeconds;
                    }
                    
                    // The last matching assignment in the scanned range wins; a value that is not
                    // a double value is ignored.
                    if ((propValue != null) && (propTemp == prop))
                    {
                        value = propValue.Value;
                    }
                }
            }

            return value;
        }

        public double? GetRelevantRunParameterDouble(IDoubleProperty prop)
        {
            // when executing a run, certain parameters can be set instantaneously (i.e. not through PGM events but set updated at the time the method (here: the prop.Value) is loaded. 
            // So we query the PGM to honour changes in post-login modifications, and, if no related entry was found, use the value given from the prop symbol directly (which can not be altered post login) 
            // but only if the SIMULATE_RUN flag is NOT set (e.g. early login situation!)
            double? value = GetDoubleParameterFromPGM(prop);
            if (value == null)
            {
                if (prop != null)
                {
                    // Same precedence as the int variant: the program value first, then prop.Value
                    // only when IsReadyCheck is true.
                    if ((prop.Value != null) && (m_runC != null) && (m_runC.IsReadyCheck == true))
                    {
                        value = prop.Value;
                    }
                }
            }

            return value;
        }

        public double? GetInitialFlowValue(IDoubleProperty flowProp)
        {
            double? result = null;

            // Takes the first step in program order that either assigns flowProp or is a ramp
            // starting from it. Retention time is not checked, so initial steps count too. The
            // result is null when no step matches or the matching value is not a double.
            foreach (IProgramStep step in m_runC.ProgramSteps)
            {
                if ((step is IPropertyAssignmentStep) && ((step as IPropertyAssignmentStep).Property == flowProp))
                {
                    IDoublePropertyValue val = (step as IPropertyAssignmentStep).Value as IDoublePropertyValue;
                    if (val != null)
                    {
                        result = val.Value;
                        break;
                    }
                }

                if (step is IRampStep)
                {
                    IPropertyValue val = (step as IRampStep).StartValue;
                    if ((step as IRampStep).StartValue.Property == flowProp)
                    {
                        IDoublePropertyValue valD = val as IDoublePropertyValue;
                        if (valD != null)
                        {
                            result = valD.Value;
                            break;
                        }
                    }
                }
            }

            return result;
        }
        #endregion
    }
    #pragma warning restore SA1009
    #pragma warning restore SA1201
}
