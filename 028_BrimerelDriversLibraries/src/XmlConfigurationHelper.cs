using System.Globalization;
using System.Xml;

namespace Brimerel.Drivers.Libraries
{
    /// <summary>
    /// This class provides helper methods used to set/get configuration parameters.
    /// </summary>
    public class XmlConfigurationHelper
    {
        /// <summary>
        /// Initializes an instance of this class.
        /// </summary>
        public XmlConfigurationHelper ()
        {
            mXmlDocument = new XmlDocument ();
            // No resolver, so XML loaded through the Xml setter does not fetch external DTDs or
            // entities.
            mXmlDocument.XmlResolver = null;
            XmlNode configurationNode = mXmlDocument.CreateElement (ConfigurationNodeName);
            XmlNode driverNode = mXmlDocument.CreateElement (DriverNodeName);
            XmlNode configurationParameterNode = mXmlDocument.CreateElement (ConfigurationParametersNodeName);
            driverNode.AppendChild (configurationParameterNode);
            configurationNode.AppendChild (driverNode);
            // Builds the fixed skeleton Configuration/Driver/ConfigurationParameters. Every
            // parameter is a direct child of ConfigurationParameters, and all lookups rely on this
            // path.
            mXmlDocument.AppendChild (configurationNode);
        }

        /// <summary>
        /// Adds a configuration value for a parameter with type
        /// <see cref="System.Int32"/>.
        /// </summary>
        /// <param name="nodeName">The Xml node containing the configuration
        /// parameter.</param>
        /// <param name="value">The parameter value.</param>
        public void SetParameterValue (string nodeName, int value)
        {
            XmlNode parameterNode = FindOrCreateXmlNode (nodeName);
            // Written with the invariant culture to match the invariant parse in
            // GetParameterValue.
            parameterNode.InnerText = value.ToString (CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds a configuration value for a parameter with type
        /// <see cref="System.Double"/>.
        /// </summary>
        /// <param name="nodeName">The Xml node containing the configuration
        /// parameter.</param>
        /// <param name="value">The parameter value.</param>
        public void SetParameterValue (string nodeName, double value)
        {
            XmlNode parameterNode = FindOrCreateXmlNode (nodeName);
            // For example, 1.5 is stored as "1.5" on any locale, never "1,5", so the invariant
            // parse reads it back.
            parameterNode.InnerText = value.ToString (CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds a configuration value for a parameter with type
        /// <see cref="System.Boolean"/>.
        /// </summary>
        /// <param name="nodeName">The Xml node containing the configuration
        /// parameter.</param>
        /// <param name="value">The parameter value.</param>
        public void SetParameterValue (string nodeName, bool value)
        {
            XmlNode parameterNode = FindOrCreateXmlNode (nodeName);
            // Stored as "True" or "False", which bool.TryParse accepts regardless of case.
            parameterNode.InnerText = value.ToString (CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds a configuration value for a parameter with type
        /// <see cref="System.String"/>.
        /// </summary>
        /// <param name="nodeName">The Xml node containing the configuration
        /// parameter.</param>
        /// <param name="value">The parameter value.</param>
        public void SetParameterValue (string nodeName, string value)
        {
            XmlNode parameterNode = FindOrCreateXmlNode (nodeName);
            // Returns the same string; a null value throws NullReferenceException here.
            parameterNode.InnerText = value.ToString (CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets a value from the configuration parameters, parsed safely to have
        /// a <see cref="System.Int32"/> value.
        /// </summary>
        /// <param name="nodeName">The Xml node containing the configuration
        /// parameter.</param>
        /// <param name="initialValue">The initial value, used if no value
        /// is found in the configuration parameters.</param>
        /// <returns>The analyzer's parameter of type
        /// <see cref="System.Int32"/>.</returns>
        public int GetParameterValue (string nodeName, int initialValue)
        {
            // initialValue is returned both when the node is missing and when its text is not an
            // in-range integer. For example, "12.5", "" and "99999999999" all give initialValue.
            int result = initialValue;
            XmlNode node = FindXmlNode (nodeName);
            if ( node != null )
            {
                int tempValue;
                if ( int.TryParse(node.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out tempValue) )
                {
                    result = tempValue;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a value from the configuration parameters, parsed safely to have
        /// a <see cref="System.Double"/> value.
        /// </summary>
        /// <param name="nodeName">The Xml node containing the configuration
        /// parameter.</param>
        /// <param name="initialValue">The initial value, used if no value
        /// is found in the configuration parameters.</param>
        /// <returns>The analyzer's parameter of type
        /// <see cref="System.Double"/>.</returns>
        public double GetParameterValue (string nodeName, double initialValue)
        {
            double result = initialValue;
            XmlNode node = FindXmlNode (nodeName);
            if ( node != null )
            {
                double tempValue;
                // NumberStyles.Float allows a sign, a decimal point and an exponent but no group
                // separators, so "1,000.5" falls back to initialValue.
                if ( double.TryParse(node.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue) )
                {
                    result = tempValue;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a value from the configuration parameters, parsed safely to have
        /// a <see cref="System.Boolean"/> value.
        /// </summary>
        /// <param name="nodeName">The Xml node containing the configuration
        /// parameter.</param>
        /// <param name="initialValue">The initial value, used if no value
        /// is found in the configuration parameters.</param>
        /// <returns>The analyzer's parameter of type
        /// <see cref="System.Boolean"/>.</returns>
        public bool GetParameterValue (string nodeName, bool initialValue)
        {
            bool result = initialValue;
            XmlNode node = FindXmlNode (nodeName);
            if ( node != null )
            {
                bool tempValue;
                // bool.TryParse ignores case and surrounding whitespace; "1" or "yes" fall back to
                // initialValue.
                if ( bool.TryParse(node.InnerText, out tempValue) )
                {
                    result = tempValue;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a value from the configuration parameters, parsed safely to have
        /// a <see cref="System.String"/> value.
        /// </summary>
        /// <param name="nodeName">The Xml node containing the configuration
        /// parameter.</param>
        /// <param name="initialValue">The initial value, used if no value
        /// is found in the configuration parameters.</param>
        /// <returns>The analyzer's parameter of type
        /// <see cref="System.String"/>.</returns>
        public string GetParameterValue (string nodeName, string initialValue)
        {
            string result = initialValue;
            XmlNode node = FindXmlNode (nodeName);
            if ( node != null )
            {
                // An existing but empty node yields the empty string, not initialValue.
                result = node.InnerText;
            }
            return result;
        }

        /// <summary>
        /// Forces the clear of the parameters node.
        /// </summary>
        public void RemoveAll ()
        {
            // Removes the children and attributes but keeps the node itself, so later
            // SetParameterValue calls still find the path. If the loaded Xml lacks this path, this
            // throws NullReferenceException.
            mXmlDocument.SelectSingleNode (ConfigurationParametersNodePath).RemoveAll ();
        }

        private XmlDocument mXmlDocument;
        private const string ConfigurationNodeName = "Configuration"; // Do not translate this constant
        private const string DriverNodeName = "Driver"; // Do not translate this constant
        private const string ConfigurationParametersNodeName = "ConfigurationParameters"; // Do not translate this constant

        private static string ConfigurationParametersNodePath
        {
            get
            {
                // Gives "/Configuration/Driver/ConfigurationParameters", absolute from the
                // document root.
                return string.Format( CultureInfo.InvariantCulture, "/{0}/{1}/{2}", // Do not translate this string value
                    ConfigurationNodeName, DriverNodeName, ConfigurationParametersNodeName );
            }
        }

        /// <summary>
        /// Gets the Xml corresponding string of the configuration
        /// parameters.
        /// </summary>
        /// <value>Xml string.</value>
        public string Xml
        {
            get { return mXmlDocument.OuterXml; }
            // Replaces the whole document, skeleton included. If the new XML lacks the
            // ConfigurationParameters path, later SetParameterValue and RemoveAll calls throw
            // NullReferenceException; malformed text throws XmlException.
            set { mXmlDocument.LoadXml (value); }
        }

        private XmlNode FindOrCreateXmlNode ( string nodeName )
        {
            XmlNode result = FindXmlNode (nodeName);
            if ( result == null )
            {
                // nodeName must be a valid XML name, otherwise CreateElement throws XmlException.
                result = mXmlDocument.CreateElement (nodeName);
                mXmlDocument.SelectSingleNode (ConfigurationParametersNodePath)
                    .AppendChild (result);
            }
            return result;
        }

        private XmlNode FindXmlNode ( string nodeName )
        {
            // nodeName is spliced into the XPath, so it must be a plain element name. Characters
            // such as '/' or '[' change the query or make it throw. If names repeat, only the
            // first match is used.
            return mXmlDocument.SelectSingleNode (ConfigurationParametersNodePath + "/" + nodeName);
        }
    }
}
