/*
 * Searches and prints XmlNode trees. The Find methods scan one level of children or, in the
 * Recursive variants, walk depth-first over a node, its descendants and its later siblings.
 * Matching is by element name and exact attribute values, through FindAttribute. FormatXml renders
 * a subtree as indented text with one opening and one closing line per node, spaced by the
 * XmlDumpFormatter in Formatter. Overloads without a node argument work on the root node given to
 * the constructor.
 */
using System;
using System.Xml;

namespace XmlTools
{
	public class XmlHelper
	{
		/// <summary>
		/// Settings for FormatXml: indentation is SeparatorPrefix repeated SeparatorPrefixCount
		/// times per depth level, and the separators go between the element name, its attributes
		/// and each attribute pair.
		/// </summary>
		public class XmlDumpFormatter
		{
			public string AttributeSeparator
			{
				get { return m_sAttributeSeparator;  }
				set { m_sAttributeSeparator = value; }
			}
			public string ElementSeparator
			{
				get { return m_sElementSeparator; }
				set { m_sElementSeparator = value; }
			}
			public string SeparatorPrefix
			{
				get { return m_sSeparatorPrefix; }
				set { m_sSeparatorPrefix = value; }
			}
			public int SeparatorPrefixCount
			{
				get { return m_SeparatorPrefixCount; }
				set { m_SeparatorPrefixCount = value; }
			}
			private string m_sAttributeSeparator	= " ";
			private string m_sElementSeparator		= " ";
			private string m_sSeparatorPrefix		= " ";
			private int    m_SeparatorPrefixCount	= 4;
		}

		public XmlDumpFormatter Formatter
		{
			get { return m_Formatter; }
			set { m_Formatter = value; } 
		}


		public XmlHelper()
		{
		}
		public XmlHelper(XmlNode RootNode)
		{
			m_RootNode = RootNode;
		}
		public XmlHelper(XmlNamespaceManager NameSpaceManager, XmlNode RootNode) : this(RootNode) 
		{ 
			m_NameSpaceManager = NameSpaceManager;
		}

		public XmlNode FindNodeWithNameAndAttribute(string sNodeName, string sAttributeName, string sAttributeValue) 
		{
			return FindNodeWithNameAndAttribute(m_RootNode, sNodeName, sAttributeName, sAttributeValue);
		}
		/// <summary>
		/// Checks only the direct children of RootNode, in document order. Returns the first
		/// element with that name whose attribute equals the value exactly, or null.
		/// </summary>
		public XmlNode FindNodeWithNameAndAttribute(XmlNode RootNode, string sNodeName,string sAttributeName,string sAttributeValue) 
		{ 
			for( XmlNode N = RootNode.FirstChild; N != null; N = N.NextSibling )
			{
				string sValueToCheck; 
				if ((N.Name == sNodeName)
					&& (FindAttribute(N, sAttributeName, out sValueToCheck))
					&& sValueToCheck == sAttributeValue)
				{
					return N;
				}
			}
			return null;
		}
		// includes fallback to the default initialization type
		public XmlNode FindNodeWithNameAndAttribute_WhereInitializationTypeContains(XmlNode RootNode, string sNodeName, string sAttributeName, string sAttributeValue, string sInitialisationType)
		{
			// A child must match the name and the attribute, and also list sInitialisationType in
			// its InitializationType attribute.
			for (XmlNode N = RootNode.FirstChild; N != null; N = N.NextSibling)
			{
                string sValueToCheck;
				if ((N.Name == sNodeName)
					&& (FindAttribute(N, sAttributeName, out sValueToCheck))
					&& (sValueToCheck == sAttributeValue)
					&& (AttributeContainsSubString(N, sInitialisationType))
					)
				{
					return N;
				}
            }

			// When nothing matches, the search is repeated once with "default", and that second
			// call does not recurse again. So a request for "cold" falls back to a node marked
			// "default", and null is returned only if neither exists.
			if (sInitialisationType != "default")
			{
				return FindNodeWithNameAndAttribute_WhereInitializationTypeContains(RootNode, sNodeName, sAttributeName, sAttributeValue, "default");

			}

			return null;

		}

		/// <summary>
		/// The attribute is split on '|' and compared item by item, so "warm|default" matches
		/// "default" but not "def". A missing or empty attribute never matches.
		/// </summary>
		private bool AttributeContainsSubString(XmlNode Node, string sInitialisationType)
		{
			string sAttributeValue;
			if (!FindAttribute(Node, "InitializationType", out sAttributeValue)
					|| string.IsNullOrEmpty(sAttributeValue)
					)
			{
				return false;
			}

			var initialisationTypes = sAttributeValue.Split('|');

			return Array.Exists(initialisationTypes, item => item == sInitialisationType);
		}

		public XmlNode FindNodeWithName(XmlNode RootNode, string sNodeName) 
		{ 
			for( XmlNode N = RootNode.FirstChild; N != null; N = N.NextSibling )
			{
				if (N.Name == sNodeName)
				{
					return N;
				}
			}
			return null;
		}
		public XmlNode FindNodeWithName(string sNodeName) 
		{
			return FindNodeWithName(m_RootNode, sNodeName);
		}
		public bool FindAttribute(string sAttribute,out string sValue) 
		{ 
			return FindAttribute(m_RootNode, sAttribute, out sValue);
		}
		/// <summary>
		/// Returns the first attribute with that exact name. sValue is the empty string whenever
		/// false is returned, including for nodes without an attribute collection.
		/// </summary>
		public bool FindAttribute(XmlNode Node, string sAttribute,out string sValue) 
		{ 
			sValue = "";
			XmlAttributeCollection CurAttributeCollection = Node.Attributes;
			if( CurAttributeCollection == null ) 
				return false;

			foreach( XmlAttribute attribute in CurAttributeCollection )
			{
				if( attribute.Name == sAttribute )
				{
					sValue = attribute.Value;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Walks pre-order and depth-first: Node is tested, then its whole subtree, then the next
		/// sibling and its subtree. An empty Attributes array matches the first node tested,
		/// because HasNodeAttributesWithValues returns true for it.
		/// </summary>
		public XmlNode RecursiveFindNodeWithAtributes(XmlNode Node, params AttributeContainer[] Attributes)
		{
			if (Attributes == null)
				return null;
			
			while( Node != null )
			{
				if( HasNodeAttributesWithValues(Node, Attributes) )
					return Node;

				XmlNode CurNode = RecursiveFindNodeWithAtributes(Node.FirstChild, Attributes);
				if( CurNode != null )
					return CurNode;
				
				Node = Node.NextSibling;
			}
			return null;
		}


		/// <summary>
		/// Same walk, but a node must also have the name sName.
		/// </summary>
		public XmlNode RecursiveFindNodeWithNameAndAtributes(XmlNode Node, string sName, params AttributeContainer[] Attributes)
		{
			if (Attributes == null)
				return null;
			
			while( Node != null )
			{
                if ((Node.Name == sName) && HasNodeAttributesWithValues(Node, Attributes))
					return Node;

				XmlNode CurNode = RecursiveFindNodeWithNameAndAtributes(Node.FirstChild, sName, Attributes);
				if( CurNode != null )
					return CurNode;
				
				Node = Node.NextSibling;
			}
			return null;
		}

		public XmlNode RecursiveFindNodeWithName(XmlNode Node, string sName)
		{
			while( Node != null )
			{
				if( Node.Name == sName)
					return Node;

				XmlNode CurNode = RecursiveFindNodeWithName(Node.FirstChild, sName);
				if( CurNode != null )
					return CurNode;
				
				Node = Node.NextSibling;
			}
			return null;
		}


		/// <summary>
		/// Every pair must be present with an exactly equal value; an empty list gives true.
		/// </summary>
		public bool HasNodeAttributesWithValues(XmlNode Node, params AttributeContainer[] Attributes)
		{
			foreach(  AttributeContainer Attribute in Attributes)
			{
				string sAttributeValue;
				if( !FindAttribute(Node, Attribute.Name, out sAttributeValue) )
					return false;

				if( sAttributeValue != Attribute.Value)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Any non-comment child counts, including text and whitespace nodes.
		/// </summary>
		public bool HasTrueChildren(XmlNode Node)
		{
			foreach (XmlNode ChildNode in Node.ChildNodes)
			{
				if (ChildNode.NodeType != XmlNodeType.Comment)
					return true;
			}
			
			return false;
		}

		// Node based dump
		public string FormatXml(XmlNode Node) 
		{
			// Prints Node at depth 0 and its children from depth 1, but not Node's siblings,
			// unlike the two-argument overload.
			string sResult = "";
			sResult += GetFormattedElementLine(Node, 0);
			sResult += FormatXml(Node.FirstChild, 1);
			sResult += GetFormattedClosingElementLine(Node, 0);
			return sResult;
		}


		public string FormatXml(XmlNode Node, int RecursionDepth)
		{
			if (Node == null)
				return "";

			string sResult = "";
			// Each sibling is printed with its subtree between its opening and closing lines; only
			// names and attributes are printed, not text values.
			for (; Node != null; Node = Node.NextSibling)
			{
				sResult += GetFormattedElementLine(Node, RecursionDepth);
				sResult += FormatXml(Node.FirstChild, RecursionDepth + 1);
				sResult += GetFormattedClosingElementLine(Node, RecursionDepth);
			}
			return sResult;
		}
		protected string GetFormattedElementLine(XmlNode Node, int RecursionDepth)
		{
			string sLine = "";
			// Indentation is depth times SeparatorPrefixCount copies of SeparatorPrefix; with the
			// defaults, depth 2 gives 8 spaces.
			for (int i = 0; i < RecursionDepth * Formatter.SeparatorPrefixCount; i++)
			{
				sLine += Formatter.SeparatorPrefix;
			}

			string sAttributes = GetFormattedAttributeString(Node);
			if (sAttributes != null && sAttributes != string.Empty)
			{
				sLine = sLine + "<" + Node.Name + Formatter.ElementSeparator + sAttributes + ">";
			}
			else
			{
				sLine = sLine + "<" + Node.Name + ">";
			}
			sLine += "\n";
			return sLine;
		}
		protected string GetFormattedClosingElementLine(XmlNode Node, int RecursionDepth)
		{
			string sLine = "";
			for (int i = 0; i < RecursionDepth * Formatter.SeparatorPrefixCount; i++)
			{
				sLine += Formatter.SeparatorPrefix;
			}
			sLine = sLine + "</" + Node.Name + ">";
			sLine += "\n";
			return sLine;
		}
		protected string GetFormattedAttributeString(XmlNode Node)
		{
			XmlAttributeCollection CurAttributeCollection = Node.Attributes;
			if (CurAttributeCollection == null)
				return "";

			string sAttributes = "";
			foreach (XmlAttribute attribute in CurAttributeCollection)
			{
				sAttributes = sAttributes + attribute.Name + "=\"" + attribute.Value + "\"";
				sAttributes += Formatter.AttributeSeparator;
			}
			// Trim removes the separator after the last attribute only when it is whitespace, as
			// the default single space is.
			return sAttributes.Trim();
		}

		XmlDumpFormatter m_Formatter = new XmlDumpFormatter();
		XmlNamespaceManager m_NameSpaceManager;
		/// <summary>
		/// Root for the overloads that take no node; set only by the constructors.
		/// </summary>
		XmlNode m_RootNode;
	} // class XmlHelper
} // namespace XmlTools
