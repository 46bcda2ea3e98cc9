/*
 * Holds a fluidics description as XML text along with the FluidicDescription parsed from it, and
 * answers queries against that parsed model. The setter parses again only when the text changes or
 * no model exists yet. A null or empty value resets both fields to an empty Fluidics element.
 * Application detection goes through the detector factory, using the current Description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Utilities.FluidicsAnalyzer;
using Mivotor.Common.Utilities.FluidicsAnalyzer.Applications;
using Brimerel.Vanquish.Pump.Helper_Classes;
namespace Brimerel.Vanquish.Pump.FluidicModel
{
    internal class Data
    {
        private string m_DescriptionXml;
        private FluidicDescription m_Description;

        internal Data()
        {
            Initialize();
        }

        private void Initialize()
        {
            m_DescriptionXml = @"<Fluidics/>";
            m_Description = new FluidicDescription(new[] { m_DescriptionXml });
        }

        internal string DescriptionXml
        {
            get { return m_DescriptionXml; }
            set
            {
                if (m_DescriptionXml != value || m_Description == null)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        Initialize();
                    }
                    else
                    {
                        m_DescriptionXml = value;
                        m_Description = new FluidicDescription(new[] { m_DescriptionXml });
                    }
                }
            }
        }

        internal FluidicDescription Description { get { return m_Description; } }

        internal IApplicationInfo DetectApplication(string applicationName)
        {
            IApplicationDetector applicationDetector = ApplicationDetectorFactory.GetApplicationDetector();
            return applicationDetector.DetectApplication(Description, applicationName);
        }

        internal IEnumerable<IValve> GetInjectValves()
        {
            // A valve qualifies with Inject plus Load, or Inject plus Bypass; a valve whose states
            // include Inject alone is left out.
            return Description.Valves.Where(v => v.States.Contains("Inject") && (v.States.Contains("Load") || v.States.Contains("Bypass")));
        }
    }
}
