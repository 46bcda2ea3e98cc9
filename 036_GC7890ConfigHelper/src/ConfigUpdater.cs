/*
 * Migrates a configuration XML string to a higher version by replaying edit rules from an update
 * description embedded in the assembly. The constructor loads both documents. Update then calls
 * UpdateOneVersionStep repeatedly; each call applies every rule whose FromVersion equals the
 * configuration's current Version attribute and returns that rule set's ToVersion. The
 * configuration document is edited in place.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Reflection;

namespace GC7890ConfigHelper
{
    public class ConfigUpdater
    {
        private XmlDocument m_doc;
        private XmlDocument m_updateDescription;

        /// <summary>
        /// Reads the Version attribute of the root Configuration element, or -1 when it is absent;
        /// a non-numeric value makes int.Parse throw.
        /// </summary>
        private int ActualConfigVersion
        {
            get
            {
                int nResult;
                XmlNode valueNode = m_doc.SelectSingleNode("/Configuration/@Version");
                if(valueNode!=null)
                    nResult=int.Parse(valueNode.InnerXml);
                else
                    nResult=-1;
                return nResult;
            }
        }

        public ConfigUpdater(string oldConfig)
        {
            Stream strm = Assembly.GetExecutingAssembly().GetManifestResourceStream("GC7890ConfigHelper.UpdateDescription.xml");
            m_updateDescription = new XmlDocument();
            using(strm)
                m_updateDescription.Load(strm);

            m_doc = new XmlDocument();
            m_doc.LoadXml(oldConfig);
        }
        
        public bool Update(out string config,int toVersion)
        {
            bool bSuccess=true;            
            config=string.Empty;
                     
            // Returns false with an empty config when toVersion is not above the current version,
            // so asking for the version already present counts as failure.
            if(toVersion>this.ActualConfigVersion)
            {
                bSuccess=true;
                int nRecursionCount=0;
                try
                {
                    // Nothing in this class writes the Version attribute directly, so the loop
                    // advances only when the description's own rules change
                    // /Configuration/@Version. If the returned version never equals toVersion, the
                    // counter throws on the 1002nd non-matching step.
                    while(this.UpdateOneVersionStep()!=toVersion)
                    {
                        if(nRecursionCount++> 1000)
                            throw new Exception("Infinite configuration update loop interrupted");
                    }
                    config=m_doc.OuterXml;
                }
                catch(Exception )
                {
                    bSuccess=false;
                }   
            }
            else
                bSuccess=false;
            return bSuccess;
        }

        private int UpdateOneVersionStep()
        {
            int nToVersion;

            string strSearchPattern = string.Format("//Update[@FromVersion='{0}']",ActualConfigVersion);
            XmlNodeList updateNodes = m_updateDescription.SelectNodes(strSearchPattern);
            // ToVersion is taken from the first matching rule only; with no match, updateNodes[0]
            // is null and this line throws.
            nToVersion = int.Parse(updateNodes[0].SelectSingleNode("@ToVersion").InnerText);

            foreach( XmlNode upd in updateNodes)
            {
                string strMode=upd.SelectSingleNode("@Mode").InnerText;
                
                switch (strMode)
                {
                    case "Insert":
                        {
                            XmlNode parentTmp=upd.SelectSingleNode("ParentNode");
                            XmlNode insertAfterTmp=upd.SelectSingleNode("InsertAfter");
                            XmlNode dataTmp = upd.SelectSingleNode("Data");

                            XmlNodeList parentListTmp=m_doc.SelectNodes(parentTmp.InnerText);
                            
                            foreach(XmlNode NodeParentTmp in parentListTmp)
                            {
                                // A parent with no match for the InsertAfter path gets a null
                                // PosNode, and XmlNode.InsertAfter then puts the fragment at the
                                // start of that parent's children.
                                XmlNode PosNode = NodeParentTmp.SelectSingleNode(insertAfterTmp.InnerText);
                                // A new fragment is built for each parent because inserting a
                                // fragment moves its children out of it.
                                XmlDocumentFragment tmp = m_doc.CreateDocumentFragment();
                                tmp.InnerXml=dataTmp.InnerXml;
                                NodeParentTmp.InsertAfter(tmp,PosNode);
                            }
                            break;
                        }
                    case "ReplaceOldValue":
                        {
                            XmlNode PathTmp=upd.SelectSingleNode("SearchPattern");
                            XmlNode ValueOldTmp = upd.SelectSingleNode("OldValue");
                            XmlNode ValueNewTmp = upd.SelectSingleNode("NewValue");

                            XmlNodeList ValueChangeList=m_doc.SelectNodes(PathTmp.InnerText);
                            foreach(XmlNode ValueChangeTmp in ValueChangeList)
                            {
                                if(ValueChangeTmp.InnerText==ValueOldTmp.InnerText)
                                    ValueChangeTmp.InnerText=ValueNewTmp.InnerText;
                            }
                            break;
                        }
                }
            }

            return nToVersion;
        }
    }
}
