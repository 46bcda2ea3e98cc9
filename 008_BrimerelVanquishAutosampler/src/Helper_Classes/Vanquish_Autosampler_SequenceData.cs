using Brimerel.Vanquish.Autosampler.Interfaces;
using System.Collections.Generic;
using System;

namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    /// <summary>
    /// Holds information about a specific injection.
    /// </summary>
    internal class InjectionData
    {
        private String m_Position;
        private Boolean m_IsBlankRun;
        private InstrumentMethodData m_InstrumentMethod;
        private Double? m_SamplingDuration;

        /// <summary>
        /// Construct a new InjectionData given the position. Note that the position is won't be verified
        /// to ensure it's a valid position.
        /// </summary>
        /// <param name="position">the position on the tray (used for Inject) in 'zero based index as string' (can not be NULL)</param>
        /// <param name="isBlankRun">TRUE to say that this is a blank run</param>
        /// <exception cref="ArgumentNullException"/>
        public InjectionData(String position, Boolean isBlankRun)
        {
            // Only null is rejected; an empty string is accepted.
            if (position == null) { throw new ArgumentNullException("position"); }
            Position = position;

            m_IsBlankRun = isBlankRun;
        }


        /// <summary>
        /// Get the position in 'zero based index as string' for the requested injection. The <code>Position</code> property is checked
        /// at run time to make sure it is valid (and that it is not locked).
        /// </summary>
        public String Position
        {
            get
            {
                return m_Position;
            }

            // The setter is private, so a position never changes after construction. To change it,
            // replace the whole entry with SequenceData.UpdateInjection.
            private set
            {
                m_Position = value;
            }
        }


        /// <summary>
        /// Gets or sets if the injection is a blank run.
        /// </summary>
        public Boolean IsBlankRun
        {
            get { return m_IsBlankRun; }
            set { m_IsBlankRun = value; }
        }

        /// <summary>
        /// Gets or sets the <seealso cref="m_InstrumentMethod"/>.
        /// </summary>
        public InstrumentMethodData InstrumentMethod
        {
            // Not set by the constructor, so this is null until assigned.
            get { return m_InstrumentMethod; }
            set { m_InstrumentMethod = value; }
        }

        /// <summary>
        /// Gets or sets the <seealso cref="m_SamplingDuration"/>.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">if value is smaller then zero</exception>
        public Double? SamplingDuration
        {
            get { return m_SamplingDuration; }
            set
            {
                // Null is allowed and means no duration, and zero is allowed. A negative value
                // throws and leaves the previous value in place.
                if ((value.HasValue) && (value.Value < 0))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                m_SamplingDuration = value;
            }
        }
    }

    /// <summary>
    /// Holds information for the Instrument Method.
    /// </summary>
    internal class InstrumentMethodData
    {
        private readonly Double m_RunDuration;
        /// <summary>
        /// Both preparation times stay null until set, and unlike the durations their setters do no
        /// range check.
        /// </summary>
        private Double? m_PrepareThisInjectionTime;
        private Double? m_PrepareNextInjectionTime;
        private readonly Double m_EquilibrationDuartion;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="runDuration">the run duration of the method, which is available through the InstrumentMethod.CalculateRun()</param>
        /// <exception cref="ArgumentOutOfRangeException">runDuration must have a value greater then or equal to zero</exception>
        public InstrumentMethodData(Double runDuration)
            : this(runDuration, 0)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="runDuration">the run duration of the method, which is available through the InstrumentMethod.CalculateRun()</param>
        /// <param name="equilibrationDuration">the equilibration duration of the method, which is available through the InstrumentMethod.CalculateRun()</param>
        /// <exception cref="ArgumentOutOfRangeException">runDuration and equilibrationDuration must have values greater then or equal to zero</exception>
        public InstrumentMethodData(Double runDuration, Double equilibrationDuration)
        {
            // Both checks run before any field is set. NaN passes them, because NaN < 0 is false.
            if (runDuration < 0)
            {
                throw new ArgumentOutOfRangeException("runDuration");
            }

            if (equilibrationDuration < 0)
            {
                throw new ArgumentOutOfRangeException("equilibrationDuration");
            }

            m_RunDuration = runDuration;
            m_EquilibrationDuartion = equilibrationDuration;
        }


        /// <summary>
        /// Gets the <seealso cref="m_RunDuration"/> 
        /// </summary>
        public Double RunDuration
        {
            get { return m_RunDuration; }
        }

        /// <summary>
        /// Gets or sets the <seealso cref="m_PrepareThisInjectionTime"/> 
        /// </summary>
        public Double? PrepareThisInjectionTime
        {
            get { return m_PrepareThisInjectionTime; }
            set { m_PrepareThisInjectionTime = value; }
        }

        /// <summary>
        /// Gets or sets the <seealso cref="m_PrepareNextInjectionTime"/> 
        /// </summary>
        public Double? PrepareNextInjectionTime
        {
            get { return m_PrepareNextInjectionTime; }
            set { m_PrepareNextInjectionTime = value; }
        }

        /// <summary>
        /// Gets the <seealso cref="m_EquilibrationDuartion"/> 
        /// </summary>
        public Double EquilibrationDuration
        {
            get { return m_EquilibrationDuartion; }
        }
    }

    /// <summary>
    /// Container class to hold information for the sequence.
    /// </summary>
    internal class SequenceData : ISequenceData
    {
        private readonly IList<InjectionData> m_Injections;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public SequenceData()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="injections">pre-built injection, optional </param>
        public SequenceData(IList<InjectionData> injections)
        {
            // A null argument gets a fresh empty list. A passed list is kept by reference, not
            // copied, so later changes to it show through Injections.
            m_Injections = injections ?? new List<InjectionData>();
        }


        /// <summary>
        /// Get all the injections.
        /// </summary>
        public IList<InjectionData> Injections
        {
            get
            {
                // Returns the live list; callers can add or remove entries directly, without the
                // checks in UpdateInjection.
                return m_Injections;
            }
        }

        /// <summary>
        /// Update the <code>InjectionData</code> at given index with given injection data.
        /// </summary>
        /// <param name="index">the injection's index to update</param>
        /// <param name="newData">injection data that replaces the one at given index</param>
        /// <exception cref="ArgumentOutOfRangeException">index is out of range: index must be >= 0 and smaller than <code>Injections.Count</code></exception>
        public void UpdateInjection(int index, InjectionData newData)
        {
            // The index is checked before the data, so a bad index with null data throws
            // ArgumentOutOfRangeException. This method replaces entries and cannot append: with 3
            // injections, indices 0 to 2 are valid and 3 throws.
            if (index < 0 || index >= m_Injections.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if (newData == null)
            {
                throw new ArgumentNullException("newData");
            }

            m_Injections[index] = newData;
        }
    
    }
}
