/*
 * Name/value pair that XmlHelper matches against node attributes; both default to empty strings,
 * so a name-only pair expects an empty value.
 */
namespace XmlTools
{
	public class AttributeContainer
	{
		public AttributeContainer(string sName)
		{
			m_sName = sName;
		}
		public AttributeContainer(string sName, string sValue) : this(sName)
		{
			m_sValue = sValue;
		}

		public string Name
		{
			get { return m_sName; } 
			set { m_sName = value; }
		}
		public string Value
		{
			get { return m_sValue; }
			set { m_sValue = value; }
		}

		string m_sName	= "";
		string m_sValue = "";
	}
}
