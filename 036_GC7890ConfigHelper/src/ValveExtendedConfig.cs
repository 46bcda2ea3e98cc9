/*
 * Holds the extended, derived section of one valve's configuration: its index, type, min/max
 * limits for duration, loop volume, load, inject and switching times and multi-position, and a
 * GCSide number. Each property setter stores the field and then writes the same value as text into
 * the extended XML node through AssignParameterValue, so the field and the document stay in step.
 * Create writes only Index, and ValveConfig sets Type afterwards through the setter.
 * InitializeFromXml reads every parameter back into the fields without going through the setters.
 * BuildDeviceName turns the zero-based index into a one-based name.
 */
using System;
using System.Globalization;
using System.Xml;
using Agilent.Analytical.WS7890.Client;
using GC7890Toolbox;

namespace GC7890ConfigHelper
{
    public class ValveExtendedConfig : ExtendedConfig
    {
        #region Private Data Members ************************************************

        /// <summary>
        /// This index is zero-based; BuildDeviceName adds one to it.
        /// </summary>
        private Int32				m_Index;
        /// <summary>
        /// This is written as its member name and parsed back by name, so the stored text must
        /// match a ValveType member exactly.
        /// </summary>
        private ValveType 		    m_Type;
        /// <summary>
        /// Each Min/Max pair is stored independently; nothing in this class checks that Min is no
        /// greater than Max.
        /// </summary>
        private double 			    m_MinDuration;
        private double				m_MaxDuration;
        private double				m_MinLoopVolume;
        private double				m_MaxLoopVolume;
        private double				m_MinLoadTime;
        private double				m_MaxLoadTime;	
        private double				m_MinInjectTime;
        private double				m_MaxInjectTime;
        private double				m_MinSwitchingTime;
        private double				m_MaxSwitchingTime;
        private Int32               m_MinMultiPosition;	
        private Int32				m_MaxMultiPosition;
        private Int32				m_GCSide;
        #endregion Private Data Members **********************************************

        #region Public Properties ***************************************************

        //**************************************************************
        public Int32 Index
        {
            get
            {
                return m_Index;
            }
            set
            {
                m_Index = value;
                // The invariant culture keeps the XML text the same on every machine; the setters
                // ignore the bool that AssignParameterValue returns.
                AssignParameterValue("Index", m_Index.ToString(CultureInfo.InvariantCulture));
            }
        }

        //**************************************************************
        public ValveType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
                // Enum ToString yields the member name, which is the form that Enum.Parse in
                // InitializeFromXml expects.
                AssignParameterValue("Type", m_Type.ToString());
            }
        }

        //**************************************************************
        public double MinDuration
        {
            get
            {
                return m_MinDuration;
            }
            set
            {
                m_MinDuration = value;
                // With the invariant culture, 0.5 is written as "0.5" even where the current
                // culture would write "0,5", so GetParameterValueAsDouble can read it back the
                // same way everywhere.
                AssignParameterValue("MinDuration", m_MinDuration.ToString(CultureInfo.InvariantCulture));
            }
        }
        //**************************************************************
        public double MaxDuration
        {
            get
            {
                return m_MaxDuration;
            }
            set
            {
                m_MaxDuration = value;
                AssignParameterValue("MaxDuration", m_MaxDuration.ToString(CultureInfo.InvariantCulture));
            }
        }
        //**************************************************************
        public double MinLoopVolume
        {
            get
            {
                return m_MinLoopVolume;
            }
            set
            {
                m_MinLoopVolume = value;
                AssignParameterValue("MinLoopVolume", 
                                     m_MinLoopVolume.ToString(CultureInfo.InvariantCulture));
            }
        }
        //**************************************************************
        public double MaxLoopVolume
        {
            get
            {
                return m_MaxLoopVolume;
            }
            set
            {
                m_MaxLoopVolume = value;
                AssignParameterValue("MaxLoopVolume", 
                                     m_MaxLoopVolume.ToString(CultureInfo.InvariantCulture));
            }
        }

        //**************************************************************
        public double MinLoadTime
        {
            get
            {
                return m_MinLoadTime;
            }
            set
            {
                m_MinLoadTime = value;
                AssignParameterValue("MinLoadTime", 
                                     m_MinLoadTime.ToString(CultureInfo.InvariantCulture));
            }
        }
        //**************************************************************
        public double MaxLoadTime
        {
            get
            {
                return m_MaxLoadTime;
            }
            set
            {
                m_MaxLoadTime = value;
                AssignParameterValue("MaxLoadTime", 
                                     m_MaxLoadTime.ToString(CultureInfo.InvariantCulture));
            }
        }
        //**************************************************************
        public double MinInjectTime
        {
            get
            {
                return m_MinInjectTime;
            }
            set
            {
                m_MinInjectTime = value;
                AssignParameterValue("MinInjectTime", 
                                     m_MinInjectTime.ToString(CultureInfo.InvariantCulture));
            }
        }

        //**************************************************************
        public double MaxInjectTime
        {
            get
            {
                return m_MaxInjectTime;
            }
            set
            {
                m_MaxInjectTime = value;
                AssignParameterValue("MaxInjectTime", 
                                     m_MaxInjectTime.ToString(CultureInfo.InvariantCulture));
            }
        }
        //**************************************************************
        public double MinSwitchingTime
        {
            get
            {
                return m_MinSwitchingTime;
            }
            set
            {
                m_MinSwitchingTime = value;
                AssignParameterValue("MinSwitchingTime", 
                                     m_MinSwitchingTime.ToString(CultureInfo.InvariantCulture));
            }
        }
        //**************************************************************
        public double MaxSwitchingTime
        {
            get
            {
                return m_MaxSwitchingTime;
            }
            set
            {
                m_MaxSwitchingTime = value;
                AssignParameterValue("MaxSwitchingTime", 
                                     m_MaxSwitchingTime.ToString(CultureInfo.InvariantCulture));
            }
        }


        //**************************************************************
        public Int32 MinMultiPosition
        {
            get
            {
                return m_MinMultiPosition;
            }
            set
            {
                m_MinMultiPosition = value;
                AssignParameterValue("MinMultiPosition", 
                                     m_MinMultiPosition.ToString(CultureInfo.InvariantCulture));
            }
        }
        //**************************************************************
        public Int32 MaxMultiPosition
        {
            get
            {
                return m_MaxMultiPosition;
            }
            set
            {
                m_MaxMultiPosition = value;
                AssignParameterValue("MaxMultiPosition", 
                                     m_MaxMultiPosition.ToString(CultureInfo.InvariantCulture));
            }
        }

        //**************************************************************
        public Int32 GCSide
        {
            get
            {
                return m_GCSide;
            }
            set
            {
                m_GCSide = value;
                AssignParameterValue("GCSide", 
                                     m_GCSide.ToString(CultureInfo.InvariantCulture));
            }
        }

        #endregion Public Properties ***************************************************

        #region Construction ********************************************************
        //**************************************************************
        public ValveExtendedConfig(XmlNode ExtendedNode, Int32 Index)
            : base( ExtendedNode )
        {
            // The index is only stored here; Create writes it to the XML.
            m_Index = Index;
        }

        //**************************************************************
        internal override bool Create()
        {
            Boolean retVal = true;

            // The base section is set up before this class adds its own parameter.
            retVal &= base.Create();

            // Index is the only parameter that Create writes; the min/max limits and GCSide reach
            // the XML only if their setters are called.
            retVal &= AssignParameterValue("Index", m_Index.ToString() );

            return retVal;
        }

        #endregion Construction ********************************************************

        
        #region Initialization From Xml ********************************************************

        //**************************************************************
        public override bool InitializeFromXml()
        {
            bool retVal = true;
            string sType;

            // The base section is read first, and a failure there still lets the reads below run.
            retVal &= base.InitializeFromXml();

            // The reads fill the fields directly, bypassing the setters, so loading does not write
            // anything back to the XML.
            retVal &= GetParameterValueAsInt("Index", out m_Index);

            retVal &= GetParameterValueAsString("Type", out sType );
            // Enum.Parse runs even if the read above returned false; a null string throws
            // ArgumentNullException, and text that is not a member name throws ArgumentException
            // instead of making the method return false.
            m_Type = (ValveType) Enum.Parse( typeof(ValveType), sType);
            
            // Every remaining read runs even after an earlier one fails; the method returns true
            // only if all of them succeeded.
            retVal &= GetParameterValueAsDouble("MinDuration", out m_MinDuration);
            retVal &= GetParameterValueAsDouble("MaxDuration", out m_MaxDuration);
            retVal &= GetParameterValueAsDouble("MinLoopVolume", out m_MinLoopVolume);
            retVal &= GetParameterValueAsDouble("MaxLoopVolume", out m_MaxLoopVolume);
            retVal &= GetParameterValueAsDouble("MinLoadTime", out m_MinLoadTime);
            retVal &= GetParameterValueAsDouble("MaxLoadTime", out m_MaxLoadTime);
            retVal &= GetParameterValueAsDouble("MinInjectTime", out m_MinInjectTime);
            retVal &= GetParameterValueAsDouble("MaxInjectTime", out m_MaxInjectTime);
            retVal &= GetParameterValueAsDouble("MinSwitchingTime", out m_MinSwitchingTime);
            retVal &= GetParameterValueAsDouble("MaxSwitchingTime", out m_MaxSwitchingTime);
            retVal &= GetParameterValueAsInt("MinMultiPosition", out m_MinMultiPosition);
            retVal &= GetParameterValueAsInt("MaxMultiPosition", out m_MaxMultiPosition);
            retVal &= GetParameterValueAsInt("GCSide", out m_GCSide);
           
            return retVal;
        }

        #endregion Initialization From Xml ********************************************************

        //**************************************************************
        protected override String BuildDeviceName()
        {
            // The zero-based index becomes a one-based name, so Index 0 gives "Valve1" and Index 2
            // gives "Valve3".
            return "Valve" + (m_Index + 1).ToString();
        }
    }
}
