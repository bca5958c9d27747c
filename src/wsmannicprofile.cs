/*
 * Reads the current MAC addresses of NIC and converged adapters from the DCIM_NICView class over
 * WS-Management. getNICAdapterList enumerates typed DCIM_NICView objects. GetNicCurrentMacList
 * enumerates raw XML documents and pulls the CurrentMACAddress element out of each one with the
 * static GetValue helper. GetValue builds a namespace context from the document's first child so
 * that a prefixed XPath can be evaluated against it, and returns the element's text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using DLC.ConfigUtility.Common;
using DLC.ConfigUtility.Types;
using WSManAutomation;
using System.Web;
using Utilities;
using System.Xml.Xsl; // Support for XSL Transformations

namespace wsmanutilities
{
    /// <summary>
    /// This class provides all the methods for NIC profile export to server
    /// and import from server.
    /// </summary>
    public class WSManNICProfile : WSManProxyBase
    {
        private const char FQDD_TOKEN_DASH = '-';
        private const char FQDD_TOKEN_DOT = '.';
        private const string FIRST_CNA_PARTITION = "1";
        private const int NO_OF_PARTITIONS_CNA = 4;

        private readonly int MAX_ENVELOPE_SIZE_DLCI = 1024;
        
        /// <summary>
        /// The element name that GetNicCurrentMacList looks up in each enumerated NICView document.
        /// </summary>
        public const string CurrentMACAddress = "CurrentMACAddress";

        public WSManNICProfile(string ipAddr, AuthInfo authInfo) : base(ipAddr, authInfo)
        {

        }

        public WSManNICProfile(string ipAddr, AuthInfo authInfo, string logPrefix) : base(ipAddr, authInfo, logPrefix)
        {

        }
        /// <summary>
        /// Returns the current MAC addresses of the NIC/CNA adapters
        /// </summary>
        /// <returns></returns>
        public List<string> getNICAdapterList()
        {
            // Returns an empty list, not null, when enumeration yields null. Each adapter's MAC is
            // added as given, so null or empty values are kept.
            DLCUtilLogger.Instance.Debug(_logPrefix + "GetNICAdapterList: Gettting the list of NIC/CNA adapters");
            string sUri = WSMANConsts.baseuri + "root/dcim/DCIM_NICView";

            IList<DCIM_NICView> NICList = this.Enumerate<DCIM_NICView>(sUri, WSMANClasses.NICView);
            List<string> macAddressList = new List<string>();
           
            if (NICList == null)
            {
                DLCUtilLogger.Instance.ServerInfo(string.Empty, "NICCNAScannerThread:DoScan :: Getting LIst of DCIM_NICView as null");
            }
           else
            {
                foreach (DCIM_NICView adapter in NICList)
                {
                    macAddressList.Add(adapter.CurrentMACAddress);
                }
           }
            return macAddressList;
        }

        /// <summary>
        /// Exposes the inherited session object to callers.
        /// </summary>
        public IWSManSession Session
        {
            get { return objSession; }
        }

        /// <summary>
        /// Unlike getNICAdapterList, this returns null both when enumeration yields null and on any
        /// exception. The exception case also sets _exeStatus to false and stores the message.
        /// Empty MAC values are skipped.
        /// </summary>
        public List<string> GetNicCurrentMacList()
        {
            List<string> macAddressList = new List<string>();
            _exeStatus = true;
            string sUri = String.Format("{0}{1}{2}", WSMANConsts.baseuri, "root/dcim/", WSMANClasses.NICView);
            try
            {
                XmlDocument[] NICAdapterDocs = Enumerate(sUri);
                if (NICAdapterDocs == null)
                {
                    return null;
                }

                foreach (XmlDocument doc in NICAdapterDocs)
                {
                    string macAddress;
                    macAddress = GetValue(CurrentMACAddress, doc);
                    if (!string.IsNullOrEmpty(macAddress))
                    {
                        macAddressList.Add(macAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message;
                DLCUtilLogger.Instance.Error(ex);
                return null;
            }
            getNICAdapterList();
            return macAddressList;
        }

        /// <summary>
        /// Returns the value of element from given xpath string and the xml node
        /// </summary>
        /// <param name="elementName">xpathstring in debug object dictionaried</param>
        /// <param name="xmlNode">xmlnode containing the result data</param>
        /// <returns></returns>
        public static string GetValue(string elementName, XmlNode xmlNode)
        {
            // elementName is turned into an XPath string against the first child. The first
            // matching node's text is returned, or an empty string when nothing matches.
            string elementValue = string.Empty;
            WSManProxyBase.CreateNsMgr(xmlNode.FirstChild);
            string xpathString = GetXPathString(elementName, xmlNode.FirstChild);

            string nameSpace = getDefinedNamespace(xmlNode.FirstChild);

            XPathNavigator navigator = xmlNode.CreateNavigator();

            XsltArgumentList arguments = new XsltArgumentList();
            arguments.AddParam("charToCount", String.Empty, xmlNode.ToString());
            CustomContext context = new CustomContext(new NameTable(), arguments);
            // GetNamespaceOfPrefix returns an empty string for an unknown prefix. In that case,
            // only a "wsinst" prefix is looked up one level deeper, on the first child's first
            // child. Any other unresolved prefix leaves the context without a mapping.
            if (String.IsNullOrEmpty(xmlNode.FirstChild.GetNamespaceOfPrefix(nameSpace).Trim()))
            {
                if (String.Equals(nameSpace.ToLower().Trim(), "wsinst"))
                {
                    context.AddNamespace(nameSpace, xmlNode.FirstChild.FirstChild.GetNamespaceOfPrefix(nameSpace));
                }
            }
            else
            {
                context.AddNamespace(nameSpace, xmlNode.FirstChild.GetNamespaceOfPrefix(nameSpace));
            }

            XPathExpression expr = XPathExpression.Compile(xpathString);
            expr.SetContext(context);
            XPathNavigator xpNavigator = navigator.SelectSingleNode(expr);
            if (xpNavigator != null)
            {
                // The node's OuterXml is reparsed so that InnerText gives only the element's text,
                // without markup.
                XmlDataDocument myDoc = new XmlDataDocument();
                myDoc.XmlResolver = null; // Flag for xml injection vulnerability.
                myDoc.LoadXml(xpNavigator.OuterXml);
                elementValue = myDoc.InnerText;
            }
            return elementValue;
        }
    }
}
