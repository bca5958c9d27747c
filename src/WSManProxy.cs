/*
 * Drives remote management operations through a WS-Management session. It enumerates service
 * instances, invokes their methods with hand-built XML input documents, and reads fields out of
 * the XML replies using prefix-aware XPath. Most operations first look up the target service's
 * instance URI and data namespace, then call invoke, then compare the ReturnValue text against
 * codes such as "0". Long-running methods return a job reference, which is polled with one-minute
 * sleeps until a message or status says the job has finished. Results reach callers either through
 * out errorString parameters and logging, or through the shared _exeStatus and _exeStatusMesg
 * fields, which several overloads reset and append to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using DLC.ConfigUtility.Common;
using DLC.ConfigUtility.Types;

using WSManAutomation;
using System.Security;
using System.Threading;
using System.Xml.XPath;
using System.Xml.Xsl;
using Utilities;
using System.Net;
using System.Net.NetworkInformation;


namespace wsmanutilities
{
    /// <summary>
    /// Every public operation blocks the calling thread for as long as its WS-Management calls and
    /// job polling take. Because of the Thread.Sleep loops, that can reach tens of minutes.
    /// _exeStatus and _exeStatusMesg are per-instance state, so two operations running at once on
    /// the same proxy write into the same fields.
    /// </summary>
    public class WSManProxy : WSManProxyBase
    {
        /// <summary>
        /// The four constructors only forward to WSManProxyBase. Pick one by what the caller
        /// already holds: an AuthInfo; a username with a SecureString password, which is wrapped
        /// into a new AuthInfo; an AuthInfo plus a log prefix string; or an existing IWSManSession.
        /// </summary>
        public WSManProxy(string ipAddr, AuthInfo authInfo) : base(ipAddr, authInfo)
        {
        }

        public WSManProxy(string ipAddr, string username, SecureString password) : base(ipAddr, new AuthInfo(username, password))
        {
        }

        public WSManProxy(string ipAddr, AuthInfo authInfo, string logPrefix) : base(ipAddr, authInfo, logPrefix)
        {
        }

        public WSManProxy(IWSManSession session): base(session)
        {
        }

        /// <summary>
        /// enumerate OSD Service instance
        /// </summary>
        /// <param name="errorString">Output error string in the case of issues</param>
        /// <returns>True if success, false otherwise</returns>
        public bool enumerateOSDServiceInstance(out string errorString)
        {
            // Enumerates the OS deployment service with object-and-EPR flags and hands the root
            // element of every returned item to DisplayResults. The boolean reports that at least
            // one item came back. errorString names the stage that stopped it: a null enumerator,
            // an empty item list, or an exception.
            bool success = false;
            errorString = string.Empty;

            // The resource URI is WSMANConsts.baseuri followed by the CIM class path. The
            // overloads of getOSDServiceInstanceInfo build the same string again for their own
            // enumerate.
            string nsUri = WSMANConsts.baseuri + "root/dcim/DCIM_OSDeploymentService";

            try
            {
                // get the OSD service
                IWSManEnumerator responses = (IWSManEnumerator)objSession.Enumerate(nsUri, string.Empty, string.Empty, objWsman.EnumerationFlagReturnObjectAndEPR());
                if (responses != null)
                {
                    // GetResponseItems yields one XmlDocument per returned instance. A null or
                    // zero-length array is reported the same way as an enumerate that returned
                    // nothing usable.
                    XmlDocument[] unParsedResponse = GetResponseItems(responses);
                    if (unParsedResponse != null && unParsedResponse.Length > 0)
                    {
                        // Root elements are collected in enumeration order, so DisplayResults
                        // receives plain element nodes rather than whole documents.
                        XmlNode[] xmlNodes = new XmlNode[unParsedResponse.Length];
                        if (xmlNodes.Length > 0)
                        {
                            int i = 0;
                            foreach (XmlDocument xmlDoc in unParsedResponse)
                            {
                                xmlNodes[i++] = xmlDoc.DocumentElement;
                            }

                            // success is set before DisplayResults runs, so the boolean reflects
                            // the enumerate step, not the display step.
                            success = true;

                            DisplayResults(xmlNodes);
                        }
                        else
                        {
                            errorString = "Unable to get details on OSDService instance";
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::enumerateOSDServiceInstance()-: " + errorString);
                        }
                    }
                    else
                    {
                        errorString = "Enumerate op on OSD service returned null / empty";
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::enumerateOSDServiceInstance()-: " + errorString);
                    }
                }
                else
                {
                    errorString = "Unable to enumerate instances of OSD service";
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::enumerateOSDServiceInstance()-: " + errorString);
                }
            }
            catch (Exception ex)
            {
                // Any exception from Enumerate, GetResponseItems or DisplayResults lands here.
                // Only the message goes into errorString; the stack trace is written to the debug
                // log alone.
                errorString = ex.Message;
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::enumerateOSDServiceInstance() - Exception:" + errorString + ex.StackTrace);
            }

            return success;
        }

        /// <summary>
        /// enumerate OSD Service instance and get namespaceuri
        /// </summary>
        /// <returns>True if success, false otherwise</returns>
        public bool getOSDServiceInstanceInfo(out string namespaceuri, out string instanceuri, out string errorString)
        {
            // Finds the first OS deployment service instance and returns the two strings every OSD
            // method call in this class needs. instanceuri is built from the selectors in the
            // item's wsa:EndpointReference. namespaceuri is the XML namespace the instance data
            // uses, which becomes the p: namespace of each method input. The instance URI is also
            // stored in the shared osdInstanceURI field. True is returned only when both are
            // found, and errorString then stays empty, which callers test as an extra condition.
            bool success = false;
            errorString = string.Empty;
            namespaceuri = string.Empty;
            instanceuri = string.Empty;
            

            string nsUri = WSMANConsts.baseuri + "root/dcim/DCIM_OSDeploymentService";

            // This overload passes the literal flag value 4 to Enumerate instead of calling
            // EnumerationFlagReturnObjectAndEPR(). The code below reads wsa:EndpointReference from
            // the first item, so whatever flag is passed has to make the service include endpoint
            // references.
            try
            {
                // get the OSD service
                IWSManEnumerator responses = (IWSManEnumerator)objSession.Enumerate(nsUri, string.Empty, string.Empty, 4);
                if (responses != null)
                {
                    XmlDocument[] unParsedResponse = GetResponseItems(responses);
                    if (unParsedResponse != null && unParsedResponse.Length > 0)
                    {

                        // Only the first enumerated item is used. CreateNsMgr is built from that
                        // item's root element so the wsa prefix in the XPath resolves.
                        // convertSelectorsToURI then turns the endpoint reference's selectors into
                        // the instance URI, and an empty result is reported as an error instead of
                        // being used.
                        osdInstanceURI = convertSelectorsToURI(unParsedResponse[0].SelectSingleNode("//wsa:EndpointReference", CreateNsMgr(unParsedResponse[0].DocumentElement)));
                        if (string.IsNullOrEmpty(osdInstanceURI))
                        {
                            errorString = "OSD Instance URI is NULL or empty";
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getOSDServiceInstanceInfo() - " + errorString);
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::getOSDServiceInstanceInfo() - OSD URI: " + osdInstanceURI);
                            instanceuri = osdInstanceURI;

                            // Root elements are gathered into xmlNodes, but only xmlNodes[0] is
                            // read. Its first child element's NamespaceURI becomes namespaceuri,
                            // so later input documents use the namespace this service actually
                            // answered with rather than a fixed one. A root with no child makes
                            // FirstChild null, and the NamespaceURI read then lands in the catch.
                            XmlNode[] xmlNodes = new XmlNode[unParsedResponse.Length];
                            if (xmlNodes.Length > 0)
                            {
                                int i = 0;
                                foreach (XmlDocument xmlDoc in unParsedResponse)
                                {
                                    xmlNodes[i++] = xmlDoc.DocumentElement;
                                }

                                //to support clients supporting userDefined namespaces
                                namespaceuri = xmlNodes[0].FirstChild.NamespaceURI;

                                success = true;
                            }
                            else
                            {
                                errorString = "Unable to parse responses for OSD NS uri";
                                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getOSDServiceInstanceInfo():" + errorString);
                            }
                        }
                    }
                }
                else
                {
                    // A null enumerator sets errorString here. An empty item list sets nothing, so
                    // success stays false while errorString stays empty; callers still stop
                    // because they test success first.
                    errorString = "Unable to enumerate instances of OSD service";
                }

            }
            catch (Exception ex)
            {
                // The stack trace is appended to the message inside errorString itself, so the
                // text handed back to the caller includes it.
                errorString = ex.Message + ex.StackTrace;
            }

            return success;
        }


        /// <summary>
        /// Same lookup as the public overload, but it reports by appending to the shared
        /// _exeStatusMesg field instead of returning an error string. Callers such as
        /// detachMountedISOImage clear that field first and read the accumulated text afterwards.
        /// This overload also stores osdInstanceURI. On success it still appends the found URI, so
        /// a successful run leaves that line in _exeStatusMesg.
        /// </summary>
        private bool getOSDServiceInstanceInfo(out string namespaceuri, out string instanceuri)
        {
            bool success = false;
            namespaceuri = string.Empty;
            instanceuri = string.Empty;

            string nsUri = WSMANConsts.baseuri + "root/dcim/DCIM_OSDeploymentService";

            try
            {
                // get the OSD service
                IWSManEnumerator responses = (IWSManEnumerator)objSession.Enumerate(nsUri, string.Empty, string.Empty, 4);
                if (responses != null)
                {
                    XmlDocument[] unParsedResponse = GetResponseItems(responses);
                    if (unParsedResponse != null && unParsedResponse.Length > 0)
                    {

                        osdInstanceURI = convertSelectorsToURI(unParsedResponse[0].SelectSingleNode("//wsa:EndpointReference", CreateNsMgr(unParsedResponse[0].DocumentElement)));
                        if (string.IsNullOrEmpty(osdInstanceURI))
                        {
                            _exeStatusMesg += "OSD Instance URI is NULL or empty";
                        }
                        else
                        {
                            _exeStatusMesg += ("WSManProxy::getOSDServiceInstanceInfo() - OSD URI: " + osdInstanceURI); 
                            instanceuri = osdInstanceURI;

                            XmlNode[] xmlNodes = new XmlNode[unParsedResponse.Length];
                            if (xmlNodes.Length > 0)
                            {
                                int i = 0;
                                foreach (XmlDocument xmlDoc in unParsedResponse)
                                {
                                    xmlNodes[i++] = xmlDoc.DocumentElement;
                                }

                                //to support clients supporting userDefined namespaces
                                namespaceuri = xmlNodes[0].FirstChild.NamespaceURI;

                                success = true;

                            }
                            else
                            {
                                _exeStatusMesg += "Unable to parse responses for OSD NS uri";
                            }
                        }
                    }
                }
                else
                {
                    _exeStatusMesg += "Unable to enumerate instances of OSD service";
                }

            }
            catch (Exception ex)
            {
                // Message and stack trace are appended after whatever this lookup already added,
                // keeping the earlier stages' text in order.
                _exeStatusMesg = _exeStatusMesg + ex.Message + ex.StackTrace;
            }

            return success;
        }

        /// <summary>
        /// Same lookup pattern against the persistent storage service, used by DetachPartition. It
        /// writes only to _exeStatusMesg and enumerates with EnumerationFlagReturnObjectAndEPR().
        /// It keeps the URI in a local rather than the shared osdInstanceURI field.
        /// </summary>
        private bool getPersistentStorageServiceInstanceInfo(out string namespaceuri, out string instanceuri)
        {
            bool success = false;
            namespaceuri = string.Empty;
            instanceuri = string.Empty;

            string nsUri = WSMANConsts.baseuri + "root/dcim/DCIM_PersistentStorageService";

            try
            {
                IWSManEnumerator responses = (IWSManEnumerator)objSession.Enumerate(nsUri, string.Empty, string.Empty, objWsman.EnumerationFlagReturnObjectAndEPR());
                if (responses != null)
                {
                    XmlDocument[] unParsedResponse = GetResponseItems(responses);
                    if (unParsedResponse != null && unParsedResponse.Length > 0)
                    {

                        // The instance URI again comes only from the first item's
                        // endpoint-reference selectors; any further instances are ignored.
                        string tempInst = convertSelectorsToURI(unParsedResponse[0].SelectSingleNode("//wsa:EndpointReference", CreateNsMgr(unParsedResponse[0].DocumentElement)));
                        if (string.IsNullOrEmpty(tempInst))
                        {
                            _exeStatusMesg += "PersistentStorageServiceInstanceInfo URI is NULL or empty";
                        }
                        else
                        {
                            _exeStatusMesg += ("WSManProxy::getPersistentStorageServiceInstanceInfo() - URI: " + tempInst);
                            instanceuri = tempInst;

                            XmlNode[] xmlNodes = new XmlNode[unParsedResponse.Length];
                            if (xmlNodes.Length > 0)
                            {
                                int i = 0;
                                foreach (XmlDocument xmlDoc in unParsedResponse)
                                {
                                    xmlNodes[i++] = xmlDoc.DocumentElement;
                                }

                                //to support clients supporting userDefined namespaces
                                namespaceuri = xmlNodes[0].FirstChild.NamespaceURI;

                                success = true;

                            }
                            else
                            {
                                _exeStatusMesg += "Unable to parse responses for PersistentStorageService NS uri";
                            }
                        }
                    }
                }
                else
                {
                    _exeStatusMesg += "Unable to enumerate instances of PersistentStorageService service";
                }

            }
            catch (Exception ex)
            {
                _exeStatusMesg = _exeStatusMesg + ex.Message + ex.StackTrace;
            }
            return success;
        }


        /// <summary>
        /// Public counterpart used by CreatePartitionUsingImage. It reports through errorString and
        /// the log instead of _exeStatusMesg. If the enumerate returns an empty item list, success
        /// stays false and errorString stays empty.
        /// </summary>
        public bool getPersistentStorageServiceInstanceInfo(out string namespaceuri, out string instanceuri, out string errorString)
        {
            bool success = false;
            errorString = string.Empty;
            namespaceuri = string.Empty;
            instanceuri = string.Empty;
            string nsUri = WSMANConsts.baseuri + "root/dcim/DCIM_PersistentStorageService";

            try
            {
                IWSManEnumerator responses = (IWSManEnumerator)objSession.Enumerate(nsUri, string.Empty, string.Empty, objWsman.EnumerationFlagReturnObjectAndEPR());
                if (responses != null)
                {
                    XmlDocument[] unParsedResponse = GetResponseItems(responses);
                    if (unParsedResponse != null && unParsedResponse.Length > 0)
                    {
                        string tempInst = convertSelectorsToURI(unParsedResponse[0].SelectSingleNode("//wsa:EndpointReference", CreateNsMgr(unParsedResponse[0].DocumentElement)));
                        if (string.IsNullOrEmpty(tempInst))
                        {
                            errorString = "PersistentStorageService Instance URI is NULL or empty";
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getPersistentStorageServiceInstanceInfo() - " + errorString);
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::getPersistentStorageServiceInstanceInfo() - OSD URI: " + tempInst);
                            instanceuri = tempInst;

                            XmlNode[] xmlNodes = new XmlNode[unParsedResponse.Length];
                            if (xmlNodes.Length > 0)
                            {
                                int i = 0;
                                foreach (XmlDocument xmlDoc in unParsedResponse)
                                {
                                    xmlNodes[i++] = xmlDoc.DocumentElement;
                                }

                                //to support clients supporting userDefined namespaces
                                namespaceuri = xmlNodes[0].FirstChild.NamespaceURI;

                                success = true;

                            }
                            else
                            {
                                errorString = "Unable to parse responses for OSD NS uri";
                                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getPersistentStorageServiceInstanceInfo():" + errorString);
                            }
                        }
                    }
                }
                else
                {
                    errorString = "Unable to enumerate instances of OSD service";
                }

            }
            catch (Exception ex)
            {
                errorString = ex.Message + ex.StackTrace;
            }
            return success;
        }

        /// <summary>
        /// Calls the driver-pack method on the OSD service and parses the reply. On ReturnValue "0"
        /// it returns one array entry per OSList element and sets driverPackVersion from Version.
        /// Otherwise it returns null, fills errorString from Message or a generic text, and fills
        /// messageID from MessageID. The array is the main result: null means failure or no OS list
        /// at all.
        /// </summary>
        public string[] runGetDriverPackInfo(out string driverPackVersion, out string errorString, out string messageID)
        {
            string osNames = string.Empty;
            errorString = string.Empty;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            bool success = false;
            string[] osNamesArray = null;
            driverPackVersion = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string currMethod = WSMethods.driverpackmethod;
            messageID = string.Empty;

            // A method is invoked only if the lookup succeeded, both URIs are non-empty and the
            // lookup's errorString is empty. Otherwise only the lookup's error is logged and null
            // is returned.
            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri, out errorString);

            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, "Entering method");

            //Run Getdriverpack
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod) && string.IsNullOrEmpty(errorString))
            {
                success = false;

                try
                {
                    // Input document for a method without parameters: an empty <p:{method}_INPUT>
                    // element whose p prefix is bound to the namespace found by the lookup. For
                    // example, method M and namespace N give <p:M_INPUT ...
                    // xmlns:p='N'></p:M_INPUT>, with the xsi, wsa and wsman prefixes also
                    // declared.
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'></p:{0}_INPUT>", currMethod, namespaceuri);
                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {
                        // getDefinedNamespace's result is used as the prefix the reply binds to
                        // its data namespace. With a prefix such as n1, element paths become
                        // //n1:ReturnValue; with none, WSMANConsts.defaultPrefix is prepended
                        // instead.
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, oResponseDocument.InnerXml);

                        if (!string.IsNullOrEmpty(xpathPrefix))
                        {
                            tmpXpath = "//" + xpathPrefix + ":";
                        }
                        else
                        {
                            tmpXpath = WSMANConsts.defaultPrefix;
                        }

                        // A compiled XPath that contains a prefix can only be evaluated once a
                        // context knows that prefix. CustomContext is built over a fresh
                        // NameTable, with the prefix mapped to the namespace the reply's first
                        // node declares for it, and SetContext attaches it to the expression.
                        // Without that mapping, evaluating the expression throws an XPathException
                        // for the unresolved prefix.
                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        string returnValue = string.Empty;

                        // The matched node is reloaded into its own XmlDataDocument with
                        // XmlResolver null, so parsing fetches no external resources, and
                        // InnerText then gives the element's text. A missing ReturnValue leaves
                        // returnValue empty, which falls into the failure branch.
                        if (aNodeForReturnValue != null)
                        {
                            XmlDataDocument returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                            returnValue = returnValDoc.InnerText;
                        }

                        // Only the exact text "0" is treated as success. Any other code, or none,
                        // goes to the branch that reads Message and MessageID.
                        if ((returnValue != null) && (returnValue.CompareTo("0") == 0))
                        {
                            //Successful invocation
                            XPathNavigator nav1 = oResponseDocument.CreateNavigator();
                            XsltArgumentList xslargs_osList = new XsltArgumentList();
                            xslargs_osList.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                            CustomContext customContext_osList = new CustomContext(new NameTable(), xslargs_osList);
                            customContext_osList.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                            XPathExpression xp_OSList = XPathExpression.Compile(tmpXpath + "OSList");
                            xp_OSList.SetContext(customContext_osList);

                            // Every OSList element in the reply is selected, not just the first. A
                            // zero Count only sets errorString; the loop below then does nothing
                            // and osNames stays empty.
                            XPathNodeIterator iter1 = nav1.Select(xp_OSList);
                            if (iter1.Count == 0)
                            {
                                errorString = "No OSes found in return from method";
                                DLCUtilLogger.Instance.WriteServerDebug(_logPrefix, "WSManProxy::runGetDriverPackInfo():" + errorString);
                            }
                            else
                            {
                                DLCUtilLogger.Instance.WriteServerInfo(_logPrefix, "WSManProxy::runGetDriverPackInfo():Parsed " + iter1.Count + " OSes");
                            }

                            foreach (XPathNavigator nodeOS in iter1)
                            {
                                XmlDataDocument oDataDoc = new XmlDataDocument();
                                oDataDoc.XmlResolver = null;
                                oDataDoc.LoadXml(nodeOS.OuterXml);
                                // Each OS name loses its "\n" characters and gets "\r\n" appended,
                                // so every name sits on its own line. For example, elements with
                                // texts "A" and "B\n" give "A\r\nB\r\n".
                                osNames += string.Format("{0}\r\n", oDataDoc.InnerText.Replace("\n", ""));
                            }

                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, osNames);
                            if (string.IsNullOrEmpty(osNames))
                            {
                                errorString = "No OSes found in return from method / on split";
                                DLCUtilLogger.Instance.WriteServerInfo(_logPrefix, "WSManProxy::runGetDriverPackInfo():" + errorString);
                            }
                            else
                            {
                                // Splitting on '\r' and '\n' with RemoveEmptyEntries undoes the
                                // joining: "A\r\nB\r\n" becomes ["A", "B"]. An element with empty
                                // text still adds "\r\n", so a list of empty elements yields a
                                // zero-length array rather than null.
                                osNamesArray = osNames.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                            }


                            //Get Version
                            XPathNavigator nav2 = oResponseDocument.CreateNavigator();
                            XsltArgumentList xslargs_Version = new XsltArgumentList();
                            xslargs_Version.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                            CustomContext customContext_Version = new CustomContext(new NameTable(), xslargs_Version);
                            customContext_Version.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                            XPathExpression xp_Version = XPathExpression.Compile(tmpXpath + "Version");
                            xp_Version.SetContext(customContext_Version);

                            // Version is read from the same reply. When it is missing, the OS list
                            // is still returned, driverPackVersion stays empty and only a warning
                            // is logged.
                            XPathNavigator nodeVersion = nav2.SelectSingleNode(xp_Version);
                            string version = string.Empty;
                            if (nodeVersion != null)
                            {
                                XmlDataDocument oDataDoc = new XmlDataDocument();
                                oDataDoc.XmlResolver = null;
                                oDataDoc.LoadXml(nodeVersion.OuterXml);
                                version = oDataDoc.InnerText;
                                driverPackVersion = version;
                            }
                            else
                            {
                                DLCUtilLogger.Instance.WriteServerWarn(_logPrefix, "WSManProxy::runGetDriverPackInfo():Unable to parse driver pack version info");
                            }

                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty,"driverPackVersion =", driverPackVersion);
                        }
                        else
                        {
                            //Invocation failed
                            XPathNavigator nav1 = oResponseDocument.CreateNavigator();
                            // Failure path: Message and MessageID are each read from the reply if
                            // present. messageID is filled only here, so on success callers see it
                            // empty.
                            XsltArgumentList xslargs_Message = new XsltArgumentList();
                            xslargs_Message.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                            CustomContext customContext_Message = new CustomContext(new NameTable(), xslargs_Message);
                            customContext_Message.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                            XPathExpression xp_Message = XPathExpression.Compile(tmpXpath + "Message");
                            xp_Message.SetContext(customContext_Message);

                            XPathNavigator nodeMessage = nav1.SelectSingleNode(xp_Message);
                            string Message = string.Empty;
                            if (nodeMessage != null)
                            {
                                XmlDataDocument oDataDoc = new XmlDataDocument();
                                oDataDoc.XmlResolver = null;
                                oDataDoc.LoadXml(nodeMessage.OuterXml);
                                Message = oDataDoc.InnerText;
                            }

                            XPathNavigator nav2 = oResponseDocument.CreateNavigator();
                            XsltArgumentList xslargs_MessageID = new XsltArgumentList();
                            xslargs_MessageID.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                            CustomContext customContext_MessageID = new CustomContext(new NameTable(), xslargs_MessageID);
                            customContext_MessageID.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                            XPathExpression xp_MessageID = XPathExpression.Compile(tmpXpath + "MessageID");
                            xp_MessageID.SetContext(customContext_MessageID);

                            XPathNavigator nodeMessageID = nav2.SelectSingleNode(xp_MessageID);
                            
                            if (nodeMessageID != null)
                            {
                                XmlDataDocument oDataDoc = new XmlDataDocument();
                                oDataDoc.XmlResolver = null;
                                oDataDoc.LoadXml(nodeMessageID.OuterXml);
                                messageID = oDataDoc.InnerText;
                            }

                            // errorString combines the reply's Message with the return code. For
                            // example, Message "Busy" and code "2" give "Busy : Code: 2". Without
                            // a Message it falls back to the generic text followed by the code.
                            if (nodeMessage != null)
                            {
                                errorString = Message + " : Code: " + returnValue;
                            }
                            else
                            {
                                errorString = "Method invocation returned failure : Error - " + returnValue;
                            }

                            DLCUtilLogger.Instance.WriteServerDebug(_logPrefix, "WSManProxy::runGetDriverPackInfo() Failure:" + errorString);
                        }
                    }
                    else
                    {
                        // A null reply, or one without child nodes, is reported under the method's
                        // own name, and osNamesArray stays null.
                        errorString = "Executing method runGetDriverPackInfo() failed";
                        DLCUtilLogger.Instance.WriteServerDebug(_logPrefix, "WSManProxy::runGetDriverPackInfo() - :" + errorString);
                    }
                }
                catch (Exception ex)
                {
                    // An exception sets errorString to its message. The return value is whatever
                    // osNamesArray held at that moment, so an exception thrown while reading
                    // Version still returns the list parsed before it.
                    errorString = ex.Message;
                    DLCUtilLogger.Instance.WriteServerError(_logPrefix, "WSManProxy::runGetDriverPackInfo() - Exception:" + errorString);
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(_logPrefix, "WSManProxy::runGetDriverPackInfo() - :" + errorString);
            }

            return osNamesArray;
        }

        /// <summary>
        /// Invokes the host MAC method on the OSD service. On ReturnValue "0" it gathers the text
        /// of every MACList element into one comma-terminated string and passes that to
        /// Utils.getDelimitedMacAddress to form the returned array. Null is returned on failure,
        /// with errorString saying why. On a non-"0" code only the code itself is reported, not
        /// Message or MessageID.
        /// </summary>
        public string[] getHostMacAddresses(out string errorString)
        {
            string macIds = string.Empty;
            errorString = string.Empty;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            bool success = false;
            string[] macIdsArry = null;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string currMethod = WSMethods.hostmacmethod;

            // The same lookup gate as runGetDriverPackInfo applies: success, both URIs and an
            // empty lookup errorString are all required before invoking.
            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri, out errorString);

            //Run GetHostMACInfo
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod) && string.IsNullOrEmpty(errorString))
            {
                success = false;

                try
                {
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'></p:{0}_INPUT>", currMethod, namespaceuri);                   
                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        if (!string.IsNullOrEmpty(xpathPrefix))
                        {
                            tmpXpath = "//" + xpathPrefix + ":";
                        }
                        else
                        {
                            tmpXpath = WSMANConsts.defaultPrefix;
                        }

                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        string returnValue = string.Empty;

                        if (aNodeForReturnValue != null)
                        {
                            XmlDataDocument returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                            returnValue = returnValDoc.InnerText;
                        }

                        if ((returnValue != null) && (returnValue.CompareTo("0") == 0))
                        {
                            //Successful invocation
                            XPathNavigator nav1 = oResponseDocument.CreateNavigator();
                            XsltArgumentList intList_macIDs = new XsltArgumentList();
                            intList_macIDs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                            CustomContext customContext_macIDs = new CustomContext(new NameTable(), intList_macIDs);
                            customContext_macIDs.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                            XPathExpression xp_macIDs = XPathExpression.Compile(tmpXpath + "MACList");
                            xp_macIDs.SetContext(customContext_macIDs);

                            XPathNodeIterator iter1 = nav1.Select(xp_macIDs);
                            if (iter1.Count == 0)
                            {
                                errorString = "No MAC Ids found in return from method";
                                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getHostMacAddresses():" + errorString);
                            }
                            else
                            {
                                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::getHostMacAddresses():Parsed " + iter1.Count + " MACs");

                                foreach (XPathNavigator nodeMacId in iter1)
                                {
                                    XmlDataDocument oDataDoc = new XmlDataDocument();
                                    oDataDoc.XmlResolver = null;
                                    oDataDoc.LoadXml(nodeMacId.OuterXml);
                                    // Each MAC loses its "\n" and gets a trailing comma, so two
                                    // elements x and y give "x,y,", which is the string handed to
                                    // Utils.getDelimitedMacAddress.
                                    macIds += string.Format("{0},", oDataDoc.InnerText.Replace("\n", ""));
                                }

                                if (string.IsNullOrEmpty(macIds))
                                {
                                    errorString = "No MAC addresses found in return from method / on split";
                                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getHostMacAddresses():" + errorString);
                                }
                                else
                                {
                                    macIdsArry = Utils.getDelimitedMacAddress(macIds);
                                }
                            }
                        }
                        else
                        {
                            errorString = "Method invocation returned failure : Error - " + returnValue;
                        }
                    }
                    else
                    {
                        errorString = "Executing method getHostMacAddresses() failed";

                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getHostMacAddresses() - :" + errorString);
                    }
                }
                catch (Exception ex)
                {
                    errorString = ex.Message;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getHostMacAddresses() - Exception:" + errorString);
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getHostMacAddresses() - :" + errorString);
            }

            return macIdsArry;
        }

        /// <summary>
        /// Invokes the ISO detach method on the OSD service and reports through the shared fields.
        /// _exeStatusMesg and _exeStatus are reset first, the private lookup appends to the
        /// message, and every later stage appends its own outcome. The returned bool is also stored
        /// in _exeStatus, so callers can read either. Success requires ReturnValue to be exactly
        /// "0".
        /// </summary>
        public bool detachMountedISOImage()
        {
            bool success = false;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string currMethod = WSMethods.detachisomethod;
            _exeStatusMesg = string.Empty;
            _exeStatus = false;

            // The private lookup is used so its messages land in _exeStatusMesg together with the
            // rest. The gate below checks only success and the two URIs, not any error text.
            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri);

            //Run DetachISOImage
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod))
            {
                success = false;

                try
                {
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'></p:{0}_INPUT>", currMethod, namespaceuri);

                    // The input document is logged in full; it carries only the method name and
                    // namespace, no credentials.
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::detachMountedISOImage() strInputParameters=:" + strInputParameters);

                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        if (!string.IsNullOrEmpty(xpathPrefix))
                        {
                            tmpXpath = "//" + xpathPrefix + ":";
                        }
                        else
                        {
                            tmpXpath = WSMANConsts.defaultPrefix;
                        }

                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        string returnValue = string.Empty;

                        if (aNodeForReturnValue != null)
                        {
                            XmlDataDocument returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                            returnValue = returnValDoc.InnerText;
                        }

                        // Exactly "0" succeeds. Any other code, or a missing ReturnValue (empty
                        // string), appends that code to the message and leaves success false.
                        if ((returnValue != null) && (returnValue.CompareTo("0") == 0))
                        {
                            success = true;
                            _exeStatusMesg += "WSManProxy::detachMountedISOImage(): Success detaching ISOIMG partition";
                        }
                        else
                        {
                            _exeStatusMesg += "WSMANProxy::detachMountedISOImage():Method invocation returned failure : Error - " + returnValue;
                        }
                    }
                    else
                    {
                        // A null or childless reply appends the method name. An exception appends
                        // its message and stack trace to the text collected so far.
                        _exeStatusMesg += "Executing method " + currMethod + "() failed. ";
                    }
                }
                catch (Exception ex)
                {
                    _exeStatusMesg = _exeStatusMesg + ex.Message + ex.StackTrace;
                }
            }
            else
            {
                // Reached when the lookup gate failed. Any reason the lookup appended comes before
                // this generic suffix.
                _exeStatusMesg += "WSManProxy::detachMountedISOImage() - : failed";
            }

            _exeStatus = success;

            return _exeStatus;
        }

        /// <summary>
        /// Same flow as detachMountedISOImage, but invoking the RFS disconnect method on the OSD
        /// service. Only the method constant and the message prefix differ, and success again
        /// requires ReturnValue "0".
        /// </summary>
        public bool disconnectRFSISOImage()
        {
            bool success = false;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string currMethod = WSMethods.DisconnectRFSISOImageMethod;
            _exeStatusMesg = string.Empty;
            _exeStatus = false;

            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri);

            //Run DisconnectRFSISOImage
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod))
            {
                success = false;

                try
                {
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'></p:{0}_INPUT>", currMethod, namespaceuri);


                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        if (!string.IsNullOrEmpty(xpathPrefix))
                        {
                            tmpXpath = "//" + xpathPrefix + ":";
                        }
                        else
                        {
                            tmpXpath = WSMANConsts.defaultPrefix;
                        }

                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        string returnValue = string.Empty;

                        if (aNodeForReturnValue != null)
                        {
                            XmlDataDocument returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                            returnValue = returnValDoc.InnerText;
                        }

                        if ((returnValue != null) && (returnValue.CompareTo("0") == 0))
                        {
                            success = true;
                            _exeStatusMesg += "WSManProxy::disconnectRFSISOImage(): Success detaching ISOIMG partition";
                        }
                        else
                        {
                            _exeStatusMesg += "WSMANProxy::disconnectRFSISOImage():Method invocation returned failure : Error - " + returnValue;
                        }
                    }
                    else
                    {
                        _exeStatusMesg += "Executing method " + currMethod + "() failed. ";
                    }
                }
                catch (Exception ex)
                {
                    _exeStatusMesg = _exeStatusMesg + ex.Message + ex.StackTrace;
                }
            }
            else
            {
                _exeStatusMesg += "WSManProxy::disconnectRFSISOImage() - : failed";
            }

            _exeStatus = success;

            return _exeStatus;
        }

        /// <summary>
        /// Detaches a partition by index through the persistent storage service rather than the OSD
        /// service. It uses the private lookup, so results go to _exeStatus and _exeStatusMesg.
        /// ReturnValue "0" and "2" both count as success here, whereas the OSD detach methods
        /// accept only "0".
        /// </summary>
        public bool DetachPartition(string PartitionIndex)
        {
            bool success = false;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string currMethod = WSMethods.DetachPartitionMethod;
            _exeStatusMesg = string.Empty;
            _exeStatus = false;

            success = getPersistentStorageServiceInstanceInfo(out namespaceuri, out instanceuri);

            //Run DetachPartition
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod))
            {
                success = false;

                try
                {
                    // PartitionIndex is inserted as raw text, so "1" gives
                    // <p:PartitionIndex>1</p:PartitionIndex>. It is not escaped, so the caller has
                    // to pass a plain value without markup characters.
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'><p:PartitionIndex>{2}</p:PartitionIndex></p:{0}_INPUT>", currMethod, namespaceuri,PartitionIndex);


                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        if (!string.IsNullOrEmpty(xpathPrefix))
                        {
                            tmpXpath = "//" + xpathPrefix + ":";
                        }
                        else
                        {
                            tmpXpath = WSMANConsts.defaultPrefix;
                        }

                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        string returnValue = string.Empty;

                        if (aNodeForReturnValue != null)
                        {
                            XmlDataDocument returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                            returnValue = returnValDoc.InnerText;
                        }

                        // The two accepted codes are not told apart; both produce the same success
                        // message and a true result.
                        if ((returnValue != null) && ((returnValue.CompareTo("0") == 0)||(returnValue.CompareTo("2") == 0)))
                        {
                            success = true;
                            _exeStatusMesg += "WSManProxy::DetachPartition(): Success detaching ISOIMG partition";
                        }
                        else
                        {
                            _exeStatusMesg += "WSMANProxy::DetachPartition():Method invocation returned failure : Error - " + returnValue;
                        }
                    }
                    else
                    {
                        _exeStatusMesg += "Executing method " + currMethod + "() failed. ";
                    }
                }
                catch (Exception ex)
                {
                    _exeStatusMesg = _exeStatusMesg + ex.Message + ex.StackTrace;
                }
            }
            else
            {
                _exeStatusMesg += "WSManProxy::DetachPartition() - : failed";
            }

            _exeStatus = success;

            return _exeStatus;
        }

        /// <summary>
        /// Invokes the driver detach method and reports through errorString and the log instead of
        /// the shared fields. The gate below relies on success and the two URIs; it does not test
        /// the lookup's errorString again.
        /// </summary>
        public bool detachMountedOEMDRVImage(out string errorString)
        {
            bool success = false;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            errorString = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;

            string currMethod = WSMethods.detachdrvmethod;

            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri, out errorString);

            //Run DetachDrivers
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod))
            {
                success = false;

                try
                {
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'></p:{0}_INPUT>", currMethod, namespaceuri);
                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        if (!string.IsNullOrEmpty(xpathPrefix))
                        {
                            tmpXpath = "//" + xpathPrefix + ":";
                        }
                        else
                        {
                            tmpXpath = WSMANConsts.defaultPrefix;
                        }

                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        string returnValue = string.Empty;

                        if (aNodeForReturnValue != null)
                        {
                            XmlDataDocument returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                            returnValue = returnValDoc.InnerText;
                        }

                        if ((returnValue != null) && (returnValue.CompareTo("0") == 0))
                        {
                            success = true;
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::detachMountedOEMDRVImage():Success detaching OEMDRV partition");
                        }
                        else
                        {
                            // On a non-"0" code only the code is reported in errorString; the
                            // reply's Message is not read.
                            errorString = "Method invocation returned failure : Error - " + returnValue;
                        }
                    }
                    else
                    {
                        errorString = "Executing method " + currMethod + "() failed"; 
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::detachMountedOEMDRVImage() - :" + errorString);
                    }
                }
                catch (Exception ex)
                {
                    errorString = ex.Message;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::detachMountedOEMDRVImage() - Exception:" + errorString);
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::detachMountedOEMDRVImage() - :" + errorString);
            }

            return success;
        }

        /// <summary>
        /// Variant used by unpackAndAttachPartition before unpacking. It appends to _exeStatusMesg
        /// and neither clears it nor sets _exeStatus; the caller stores the returned bool in
        /// _exeStatus itself.
        /// </summary>
        private bool detachMountedOEMDRVImage()
        {
            bool success = false;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string currMethod = WSMethods.detachdrvmethod;

            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri);

            //Run DetachDrivers
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod))
            {
                success = false;

                try
                {
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'></p:{0}_INPUT>", currMethod, namespaceuri);
                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        if (!string.IsNullOrEmpty(xpathPrefix))
                        {
                            tmpXpath = "//" + xpathPrefix + ":";
                        }
                        else
                        {
                            tmpXpath = WSMANConsts.defaultPrefix;
                        }

                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        string returnValue = string.Empty;

                        if (aNodeForReturnValue != null)
                        {
                            XmlDataDocument returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                            returnValue = returnValDoc.InnerText;
                        }

                        if ((returnValue != null) && (returnValue.CompareTo("0") == 0))
                        {
                            success = true;
                            _exeStatusMesg += "WSManProxy::detachMountedOEMDRVImage():Success detaching OEMDRV partition";
                        }
                        else
                        {
                            _exeStatusMesg += "Method invocation returned failure : Error - " + returnValue;
                        }
                    }
                    else
                    {
                        _exeStatusMesg += "Executing method " + currMethod + "() failed";
                    }
                }
                catch (Exception ex)
                {
                    _exeStatusMesg = _exeStatusMesg + ex.Message + ex.StackTrace;
                }
            }
            else
            {
                _exeStatusMesg += "WSManProxy::detachMountedOEMDRVImage() - :";
            }

            return success;
        }

        /// <summary>
        /// Enumerates Ethernet port instances and collects the text of every NetworkAddresses
        /// element across all of them, comma-terminated. The combined string goes to
        /// Utils.getDelimitedMacAddress. Instances without addresses add nothing. Null is returned
        /// when nothing was found at all, or when enumeration failed or threw, and errorString then
        /// says which.
        /// </summary>
        public string[] getIdracMacAddresses(out string errorString)
        {
            errorString = string.Empty;

            string[] macIdsArry = null;
            string macIds = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;

            string nsUri = WSMANConsts.baseuri + "root/dcim/DCIM_EthernetPort";

            try
            {
                IWSManEnumerator responses = (IWSManEnumerator)objSession.Enumerate(nsUri, string.Empty, string.Empty, objWsman.EnumerationFlagReturnObjectAndEPR());
                if (responses != null)
                {
                    XmlDocument[] unParsedResponse = GetResponseItems(responses);
                    if (unParsedResponse != null && unParsedResponse.Length > 0)
                    {
                        foreach (XmlDocument xmlDoc in unParsedResponse)
                        {
                            // The prefix is recomputed per instance because each enumerated item
                            // is its own document and may bind a different prefix.
                            xpathPrefix = getDefinedNamespace(xmlDoc.FirstChild);

                            if (!string.IsNullOrEmpty(xpathPrefix))
                            {
                                tmpXpath = "//" + xpathPrefix + ":";
                            }
                            else
                            {
                                tmpXpath = WSMANConsts.defaultPrefix;
                            }

                            XPathNavigator nav = xmlDoc.CreateNavigator();
                            XsltArgumentList xslargs = new XsltArgumentList();
                            xslargs.AddParam("charToCount", string.Empty, xmlDoc.ToString());
                            CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                            customContext.AddNamespace(xpathPrefix, xmlDoc.FirstChild.GetNamespaceOfPrefix(xpathPrefix));
                             
                            // NetworkAddresses may occur several times in one instance; every
                            // occurrence is taken, not only the first.
                            XPathExpression xp_mac = XPathExpression.Compile(tmpXpath + "NetworkAddresses");
                            xp_mac.SetContext(customContext);

                            XPathNodeIterator iter = nav.Select(xp_mac);
                            if (iter == null)
                            {
                                errorString = "Unable to find MAC Addresses in instance of Eth Port";
                                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getIdracMacAddresses():" + errorString);
                            }
                            else
                            {
                                if (iter.Count > 0)
                                {
                                    foreach (XPathNavigator nodeMacId in iter)
                                    {
                                        XmlDataDocument oDataDoc = new XmlDataDocument();
                                        oDataDoc.XmlResolver = null;
                                        oDataDoc.LoadXml(nodeMacId.OuterXml);
                                        macIds += string.Format("{0},", oDataDoc.InnerText.Replace("\n", ""));
                                    }
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(macIds))
                        {
                            errorString = "Unable to find mac addresses in instance of Eth Port";
                            DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getIdracMacAddresses():" + errorString);
                        }
                        else
                        {
                            macIdsArry = Utils.getDelimitedMacAddress(macIds);
                        }
                    }
                    else
                    {
                        errorString = "Enumerate op on EthernetPort returned null / empty";
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getIdracMacAddresses()-: " + errorString);
                    }
                }
                else
                {
                    errorString = "Unable to enumerate instances of Ethernet Port";
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getIdracMacAddresses()-: " + errorString);
                }
            }
            catch (Exception ex)
            {
                errorString = ex.Message;
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getIdracMacAddresses() - Exception:" + errorString);
            }

            return macIdsArry;
        }

        /// <summary>
        /// Enumerates IP protocol endpoint instances and reads SubnetMask from each. Each mask
        /// found overwrites the previous one, so the value returned comes from the last instance
        /// that has one; null means none was found. errorString can hold the warning from an
        /// instance lacking a mask even when a mask is returned.
        /// </summary>
        public string getIdracSubnetMask(out string errorString)
        {
            errorString = string.Empty;
            string nsUri = WSMANConsts.baseuri + "root/dcim/DCIM_IPProtocolEndpoint";
            string subnetMask = null;
            string tmpXpath = string.Empty;
            string xpathPrefix = string.Empty;

            try
            {
                IWSManEnumerator responses = (IWSManEnumerator)objSession.Enumerate(nsUri, string.Empty, string.Empty, objWsman.EnumerationFlagReturnObjectAndEPR());
                if (responses != null)
                {
                    XmlDocument[] unParsedResponse = GetResponseItems(responses);
                    if (unParsedResponse != null && unParsedResponse.Length > 0)
                    {
                        foreach (XmlDocument xmlDoc in unParsedResponse)
                        {
                            xpathPrefix = getDefinedNamespace(xmlDoc.FirstChild);

                            if (!string.IsNullOrEmpty(xpathPrefix))
                            {
                                tmpXpath = "//" + xpathPrefix + ":";
                            }
                            else
                            {
                                tmpXpath = WSMANConsts.defaultPrefix;
                            }

                            XPathNavigator nav = xmlDoc.CreateNavigator();
                            XsltArgumentList xslargs = new XsltArgumentList();
                            xslargs.AddParam("charToCount", string.Empty, xmlDoc.ToString());
                            CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                            customContext.AddNamespace(xpathPrefix, xmlDoc.FirstChild.GetNamespaceOfPrefix(xpathPrefix));
                             
                            XPathExpression xp_subnetMask = XPathExpression.Compile(tmpXpath + "SubnetMask");
                            xp_subnetMask.SetContext(customContext);

                            XPathNavigator node = nav.SelectSingleNode(xp_subnetMask);
                            if (node == null)
                            {
                                errorString = "Unable to find Subnet Mask in instance of IP Protocol Endpt";
                                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getIdracSubnetMask():" + errorString);
                            }
                            else
                            {
                                XmlDataDocument oDataDoc = new XmlDataDocument();
                                oDataDoc.XmlResolver = null;
                                oDataDoc.LoadXml(node.OuterXml);
                                // Only "\n" characters are removed before the value is kept; for
                                // example, text "abc\n" becomes "abc".
                                subnetMask = string.Format("{0}", oDataDoc.InnerText.Replace("\n", ""));
                            }
                        }
                    }
                    else
                    {
                        errorString = "Enumerate op on IPProtocolEndpt returned null / empty";
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getIdracSubnetMask()-: " + errorString);
                    }
                }
                else
                {
                    errorString = "Unable to enumerate instances of IPProtocolEndpt";
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getIdracSubnetMask()-: " + errorString);
                }
            }
            catch (Exception ex)
            {
                errorString = ex.Message;
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getIdracSubnetMask() - Exception:" + errorString);
            }

            return subnetMask;
        }

        /// <summary>
        /// Asks the OSD service to boot from an ISO on a network share described by bootMediaInfo,
        /// passing share location, credentials, image name and workgroup. The call goes through
        /// InvokeOSDMethod, so it can block while the resulting job is tracked. The return value is
        /// the error text, and an empty string means success.
        /// </summary>
        public string bootToNetworkISO(ShareDetails bootMediaInfo, string shareType)
        {
            string errorString = string.Empty;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string currMethod = WSMethods.bootremoteisomethod;
         
            bool success = false;

            // Booting proceeds only if the lookup succeeded, both URIs are set and its errorString
            // is empty. Otherwise the lookup's error text is what this method returns.
            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri, out errorString);

            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod) && string.IsNullOrEmpty(errorString))
            {
                success = false;

                try
                {
                    // The password leaves the SecureString only here. It is escaped with
                    // SecurityElement.Escape so characters like < or & cannot break the XML, and a
                    // null UserPIN sends an empty Password element. Workgroup is escaped too; IP
                    // address, user name, share name and image name go in as given. When shareType
                    // is "0" the share name gets a leading slash, so "iso" becomes "/iso"; any
                    // other type passes it unchanged.
                    string strInputParameters = string.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' " +
                        "xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'>" +
                        "<p:IPAddress>{2}</p:IPAddress><p:Username>{3}</p:Username><p:Password>{4}</p:Password>" +
                        "<p:ShareName>{5}</p:ShareName><p:ShareType>{6}</p:ShareType><p:ImageName>{7}</p:ImageName><p:Workgroup>{8}</p:Workgroup></p:{0}_INPUT>", 
                        currMethod, namespaceuri, bootMediaInfo.IpAddress, bootMediaInfo.UserName, 
                        bootMediaInfo.UserPIN == null ? string.Empty : SecurityElement.Escape(new string(SecureStringHelper.ConvertToUnsecureString(bootMediaInfo.UserPIN))), 
                        string.Compare(shareType, "0") == 0 ? "/" + bootMediaInfo.ShareName : bootMediaInfo.ShareName, 
                        shareType, bootMediaInfo.IsoName, SecurityElement.Escape(bootMediaInfo.Workgroup));

                    // A second copy of the input is built only for logging, with the Password
                    // element left empty so the secret stays out of the log. Both format strings
                    // have to be changed together whenever a parameter is added or reordered.
                    string strInputParametersForLog = string.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' " +
                                            "xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'>" +
                                            "<p:IPAddress>{2}</p:IPAddress><p:Username>{3}</p:Username><p:Password>{4}</p:Password>" +
                                            "<p:ShareName>{5}</p:ShareName><p:ShareType>{6}</p:ShareType><p:ImageName>{7}</p:ImageName><p:Workgroup>{8}</p:Workgroup></p:{0}_INPUT>", 
                                            currMethod, namespaceuri, bootMediaInfo.IpAddress, bootMediaInfo.UserName, string.Empty,
                                            string.Compare(shareType, "0") == 0 ? "/" + bootMediaInfo.ShareName : bootMediaInfo.ShareName, shareType, bootMediaInfo.IsoName, bootMediaInfo.Workgroup);

                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::bootToNetworkISO() - strInputParameters:" + strInputParametersForLog);

                    // InvokeOSDMethod may retry while the service reports busy and then polls the
                    // job, so this line can block for many minutes. errorString receives the final
                    // outcome.
                    InvokeOSDMethod(instanceuri, currMethod, strInputParameters, out errorString);
                }
                catch (Exception ex)
                {
                    errorString = ex.Message;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::bootToNetworkISO() - Exception:" + errorString);
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::bootToNetworkISO() - :" + errorString);
            }

            return errorString;
        }

        /// <summary>
        /// This overload fixes shareType to "2", so the share name is passed without an added
        /// slash.
        /// </summary>
        public string bootToNetworkISO(ShareDetails bootMediaInfo)
        {
            return bootToNetworkISO(bootMediaInfo, "2");
        }
        /// <summary>
        /// Enables or disables a user account by invoking RequestStateChange on the instance that
        /// GetUserNode finds for userName, with RequestedState set to the integer value of state.
        /// Success only means no exception occurred, because Invoke's reply is not inspected. If
        /// GetUserNode returns null, reading NamespaceURI throws and the catch makes the result
        /// false.
        /// </summary>
        public bool ChangeUserStatus(string userName, RequestState state, out string errorString)
        {
            bool success = false;
            errorString = string.Empty;

            try
            {
                string instURI;
                XmlNode node = GetUserNode(userName, out errorString, out instURI);
                //get user namespace and make a Invoke against the named instance
                string method = WSMethods.RequestStateChange;
                // The input's p namespace is the found node's own namespace, so the request
                // matches the account class the server returned. For example, a state whose
                // integer value is 2 gives <p:RequestedState>2</p:RequestedState>.
                string args = "<p:" + method + "_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='" + node.NamespaceURI + "' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'><p:RequestedState>" + (int)state + "</p:RequestedState></p:" + method + "_INPUT>";
                objSession.Invoke(method, instURI, args, 0);

                success = true;
            }
            catch (Exception ex)
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Modify iDRAC credentials
        /// </summary>
        /// <param name="oldUserName">Old username</param>
        /// <param name="oldPassword">old password</param>
        /// <param name="newUserName">new username</param>
        /// <param name="newPassword">New password</param>
        /// <param name="errorString">Returned error string in the case of an issue</param>
        /// <returns></returns>
        public bool modifyUserCredentials(string oldUserName, SecureString oldPassword, string newUserName, SecureString newPassword, out string errorString)
        {
            // Renames an account and sets its password. It enumerates account instances, finds the
            // one whose UserID equals oldUserName, fetches that instance with Get, overwrites
            // UserID and UserPassword in the returned XML, and writes it back with Put. If the new
            // name already belongs to another account, it instead enables that account, disables
            // the old one and returns true without changing credentials. The result says whether
            // either change happened; errorString explains failures.
            errorString = string.Empty;
            string nsUri = WSMANConsts.baseuri + "root/dcim/CIM_Account";

            string tmpXpath = string.Empty;
            string xpathPrefix = string.Empty;
            string aURI = string.Empty;
            bool modified = false;

            if (string.IsNullOrEmpty(nsUri))
            {
                errorString = "Unable to parse config file for CIM_Account instance info";
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::modifyUserCredentials()-: " + errorString);
            }
            else
            {
                try
                {
                    // get the CIM_Accounts Service
                    IWSManEnumerator responses = (IWSManEnumerator)objSession.Enumerate(nsUri, string.Empty, string.Empty, objWsman.EnumerationFlagReturnObjectAndEPR());
                    if (responses != null)
                    {
                        XmlDocument[] unParsedResponse = GetResponseItems(responses);
                        if (unParsedResponse != null && unParsedResponse.Length > 0)
                        {
                            // accountExists records whether any instance matched oldUserName;
                            // after the loop it decides whether the not-found message is set.
                            bool accountExists = false; // done to tell if account to be modified exists
                            foreach (XmlDocument xmlDoc in unParsedResponse)
                            {
                                xpathPrefix = getDefinedNamespace(xmlDoc.FirstChild);

                                if (!string.IsNullOrEmpty(xpathPrefix))
                                {
                                    tmpXpath = "//" + xpathPrefix + ":";
                                }
                                else
                                {
                                    tmpXpath = WSMANConsts.defaultPrefix;
                                }

                                XPathNavigator nav = xmlDoc.CreateNavigator();
                                XsltArgumentList xslargs = new XsltArgumentList();
                                xslargs.AddParam("charToCount", string.Empty, xmlDoc.ToString());
                                CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                                
                                // When the item's root declares no namespace for the chosen
                                // prefix, the prefix is mapped to a fixed account schema URI, but
                                // only if it equals WSMANConsts.useraccntnamespace11gprefix. For
                                // any other prefix nothing is registered in that case.
                                if (string.IsNullOrEmpty(xmlDoc.FirstChild.GetNamespaceOfPrefix(xpathPrefix).Trim()))
                                {
                                    if (string.Equals(xpathPrefix.ToLower().Trim(), WSMANConsts.useraccntnamespace11gprefix)) // check to see if wsinst is prefix of the current namespace. if true, then add schemaURI to the custom namespace
                                        customContext.AddNamespace(xpathPrefix, "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_OEMMFAAccount");
                                }
                                else
                                {
                                    customContext.AddNamespace(xpathPrefix, xmlDoc.FirstChild.GetNamespaceOfPrefix(xpathPrefix));
                                }

                                XPathExpression xp_swState = XPathExpression.Compile(tmpXpath + "UserID");
                                xp_swState.SetContext(customContext);

                                XPathNavigator node = nav.SelectSingleNode(xp_swState);
                                if (node == null)
                                {
                                    errorString = "Unable to find User ID in instance of CIM_Account";
                                    DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::modifyUserCredentials():" + errorString);
                                }
                                else
                                {
                                    XmlDataDocument oDataDoc = new XmlDataDocument();
                                    oDataDoc.XmlResolver = null;
                                    oDataDoc.LoadXml(node.OuterXml);
                                    string userName = oDataDoc.InnerText;

                                    // User names are compared with CompareTo, which is
                                    // culture-sensitive and case-sensitive, so "Admin" and "admin"
                                    // do not match.
                                    if (userName.CompareTo(oldUserName) == 0)
                                    {
                                        accountExists = true;

                                        if (oldUserName != newUserName) // if old user name and new user name are different, check to see if the new user exists
                                        {
                                            // When the new name is taken, the two ChangeUserStatus
                                            // calls run in this order and each overwrites
                                            // errorString, so the warning set here is replaced by
                                            // whatever the disable call leaves. The loop then ends
                                            // without touching any credentials.
                                            if (accountAlreadyExists(unParsedResponse, newUserName))
                                            {
                                                errorString = "New user account already in slot on Idrac.. NO MODIFICATION, Enable it in case it's disabled.";
                                                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::modifyUserCredentials() - " + errorString);
                                                ChangeUserStatus(newUserName, RequestState.EnableUser, out errorString);
                                                ChangeUserStatus(oldUserName, RequestState.DisableUser, out errorString); // disable the old user account
                                                modified = true; // to tell the dialog - that new account exists - which can act as a replacement for the old account
                                                break; // to come out of the loop - for there is nothing more to do
                                            }
                                        }

                                        // The instance URI comes from the matching item's
                                        // wsa:EndpointReference, resolved with a namespace manager
                                        // made from the first item's root element. An empty URI
                                        // ends the loop with modified still false.
                                        aURI = convertSelectorsToURI(xmlDoc.SelectSingleNode(@"//wsa:EndpointReference", CreateNsMgr(unParsedResponse[0].DocumentElement)));
                                        if (string.IsNullOrEmpty(aURI))
                                        {
                                            break;
                                        }

                                        //first get the current accounts instance
                                        string accountResponse = objSession.Get(aURI, 0);
                                        // Get returns the whole current instance. Changing only
                                        // two fields in that XML and putting it back keeps every
                                        // other property as the server reported it.
                                        if (!string.IsNullOrEmpty(accountResponse))
                                        {
                                            XmlDocument instResponseDoc = new XmlDocument();
                                            instResponseDoc.XmlResolver = null;
                                            instResponseDoc.LoadXml(accountResponse);

                                            //Determine namespace - concerned about WS-Man server programmer who implemented different response
                                            string respXpathPrefix = getDefinedNamespace(instResponseDoc.FirstChild);
                                            // The fetched instance is parsed with its own prefix,
                                            // since Get's reply can bind a different prefix than
                                            // the enumeration items.
                                            tmpXpath = string.Empty;

                                            if (!string.IsNullOrEmpty(respXpathPrefix))
                                            {
                                                tmpXpath = "//" + respXpathPrefix + ":";
                                            }
                                            else
                                            {
                                                tmpXpath = WSMANConsts.defaultPrefix;
                                            }

                                            //on the response, modify the userID to the desired one
                                            XPathNavigator navResponse = instResponseDoc.CreateNavigator();
                                            XsltArgumentList xslargsResponse = new XsltArgumentList();
                                            xslargsResponse.AddParam("charToCount", string.Empty, instResponseDoc.ToString());
                                            CustomContext customContextResponse = new CustomContext(new NameTable(), xslargsResponse);
                                            customContextResponse.AddNamespace(respXpathPrefix, instResponseDoc.FirstChild.GetNamespaceOfPrefix(respXpathPrefix));

                                            XPathExpression xp_username = XPathExpression.Compile(tmpXpath + "UserID");
                                            xp_username.SetContext(customContextResponse);

                                            XPathNavigator nodeUsername = navResponse.SelectSingleNode(xp_username);
                                            XmlNode xmlNodeUsername = null;
                                            if (nodeUsername != null)
                                            {
                                                // IHasXmlNode exposes the XmlNode behind the
                                                // navigator, so the value can be replaced in place
                                                // inside instResponseDoc, which is later sent with
                                                // Put. If the element is missing, that field is left
                                                // as is and no error is raised.
                                                xmlNodeUsername = ((IHasXmlNode)nodeUsername).GetNode();
                                            }

                                            if (xmlNodeUsername != null)
                                            {
                                                xmlNodeUsername.InnerText = newUserName;
                                            }

                                            
                                            //on the response, modify the password to the desired one
                                            XPathNavigator navResponse1 = instResponseDoc.CreateNavigator();
                                            XsltArgumentList xslargsResponse1 = new XsltArgumentList();
                                            xslargsResponse1.AddParam("charToCount", string.Empty, instResponseDoc.ToString());
                                            CustomContext customContextResponse1 = new CustomContext(new NameTable(), xslargsResponse1);
                                            customContextResponse1.AddNamespace(respXpathPrefix, instResponseDoc.FirstChild.GetNamespaceOfPrefix(respXpathPrefix));

                                            XPathExpression xp_Password = XPathExpression.Compile(tmpXpath + "UserPassword");
                                            xp_Password.SetContext(customContextResponse1);
                                            
                                            XPathNavigator nodePassword = navResponse1.SelectSingleNode(xp_Password);
                                            XmlNode xmlNodePassword = null;
                                            if (nodePassword != null)
                                            {
                                                xmlNodePassword = ((IHasXmlNode)nodePassword).GetNode();
                                            }

                                            if (xmlNodePassword != null)
                                            {
                                                // The new password is converted out of the
                                                // SecureString only to set the element text. Setting
                                                // InnerText stores it as a text node, so markup
                                                // characters in it are escaped when the document is
                                                // serialized.
                                                xmlNodePassword.InnerText = new string(SecureStringHelper.ConvertToUnsecureString(newPassword));
                                            }

                                            // Put sends the edited document's InnerXml.
                                            // errorString is cleared afterwards so warnings left
                                            // by earlier instances without a UserID do not appear
                                            // as a failure.
                                            objSession.Put(aURI, instResponseDoc.InnerXml, 0);
                                            errorString = string.Empty;
                                            modified = true;

                                            break;
                                        }
                                        else
                                        {
                                            errorString = "Unable to get instance of CIM_Account";
                                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::modifyUserCredentials() - " + errorString);
                                            break;
                                        }
                                    }
                                }
                            }

                            // Set only when no instance matched. If a match was found but Get
                            // returned nothing, errorString already says that.
                            if (!accountExists)
                            {
                                errorString = "Unable to find user account " + oldUserName;
                                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::modifyUserCredentials() - " + errorString + " in returned instances of CIM_Acct");
                            }
                        }
                        else
                        {
                            errorString = "Enumerate op on CIM_Account returned null / empty";
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::modifyUserCredentials()-: " + errorString);
                        }
                    }
                    else
                    {
                        errorString = "Unable to enumerate instances of CIM_Account";
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::modifyUserCredentials()-: " + errorString);
                    }
                }
                catch (Exception ex)
                {
                    errorString = ex.Message;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::modifyUserCredentials() - Exception:" + errorString);
                }
            }

            return modified;
        }

        /// <summary>
        /// Prepares and exposes a driver partition for osName. It first tries to detach any
        /// attached driver image, logging but otherwise ignoring a failure. It then looks up the
        /// OSD service and invokes the unpack-and-attach method with OSName and ExposeDuration. The
        /// outcome is left in _exeStatus; on failure _exeStatusMesg is replaced by the method's
        /// error. Nothing is returned.
        /// </summary>
        public void unpackAndAttachPartition(string osName, string exposureInterval)
        {
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string methodName = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string errorString = string.Empty;
            
            _exeStatus = false;
            _exeStatusMesg = string.Empty;

            methodName = WSMethods.unpackattachmethod;

            // The private detach overload appends to _exeStatusMesg, which was cleared just above.
            // Its boolean is overwritten by the lookup below and only decides whether the debug
            // line is written.
            _exeStatus = detachMountedOEMDRVImage();

            if (!_exeStatus)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::unpackAndAttachPartition() - Error:Unable to detach drivers - proceed with Unpack() ");
            }

            _exeStatus = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri);

            //Run UnpackAndAttachPartition
            if (_exeStatus && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(methodName))
            {
                _exeStatus = false;

                // osName and exposureInterval go into the XML unescaped, so they must not contain
                // markup characters. For example, exposureInterval "3600" gives
                // <p:ExposeDuration>3600</p:ExposeDuration>.
                string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'><p:OSName>{2}</p:OSName><p:ExposeDuration>{3}</p:ExposeDuration></p:{0}_INPUT>", methodName, namespaceuri, osName, exposureInterval);
                InvokeOSDMethod(instanceuri, methodName, strInputParameters, out errorString);
 
                // Success is judged only by an empty error string from InvokeOSDMethod. On success
                // _exeStatusMesg keeps whatever the detach and lookup steps appended.
                if (errorString == string.Empty)
                {
                    _exeStatus = true;
                }
                else
                {
                    _exeStatus = false;
                    _exeStatusMesg =  errorString;
                }
            }

        }

        /// <summary>
        /// Scans already-enumerated account items for one whose UserID equals newUserName and stops
        /// at the first match. Prefix handling matches modifyUserCredentials, except that there is
        /// no fixed-URI fallback for an undeclared prefix. Items without a UserID are only logged.
        /// A null or empty array logs an error and returns false.
        /// </summary>
        private bool accountAlreadyExists(XmlDocument[] responses, string newUserName)
        {
            bool success = false;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            if (responses != null && responses.Length > 0)
            {
                foreach (XmlDocument xmlDoc in responses)
                {
                    xpathPrefix = getDefinedNamespace(xmlDoc.FirstChild);

                    if (!string.IsNullOrEmpty(xpathPrefix))
                    {
                        tmpXpath = "//" + xpathPrefix + ":";
                    }
                    else
                    {
                        tmpXpath = WSMANConsts.defaultPrefix;
                    }

                    XPathNavigator nav = xmlDoc.CreateNavigator();
                    XsltArgumentList xslargs = new XsltArgumentList();
                    xslargs.AddParam("charToCount", string.Empty, xmlDoc.ToString());
                    CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                    customContext.AddNamespace(xpathPrefix, xmlDoc.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                    XPathExpression xp_swState = XPathExpression.Compile(tmpXpath + "UserID");
                    xp_swState.SetContext(customContext);

                    XPathNavigator node = nav.SelectSingleNode(xp_swState);
                    if (node == null)
                    {
                        DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::accountAlreadyExists():Unable to find User ID in instance of CIM_Account");
                    }
                    else
                    {
                        XmlDataDocument oDataDoc = new XmlDataDocument();
                        oDataDoc.XmlResolver = null;
                        oDataDoc.LoadXml(node.OuterXml);
                        string userName = oDataDoc.InnerText;

                        if (userName.CompareTo(newUserName) == 0)
                        {
                            success = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "WSManProxy::accountAlreadyExists() - Input XML document is null or empty");
            }


            return success;
        }

        /// <summary>
        /// Invokes the vflash ISO detach method through the OSD service and reports through
        /// errorString. Success requires ReturnValue "0". A reply with no ReturnValue gives false
        /// with errorString empty, because the failure text is built only from a returned code.
        /// </summary>
        public bool DetachVflashIsoImage(out string errorString)
        {
            bool success = false;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            errorString = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string currMethod = WSMethods.detachvflashisomethod;

            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri, out errorString);

            //Run DetachISOFromVFlash
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod))
            {
                success = false;

                try
                {
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'></p:{0}_INPUT>", currMethod, namespaceuri);


                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {
                        // GetXpathPrefix builds the same //prefix: path that other methods compute
                        // inline. xpathPrefix still holds the bare prefix, which is needed for the
                        // namespace mapping.
                        tmpXpath = GetXpathPrefix(oResponseDocument);
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        XmlDataDocument returnValDoc = null;
                        if (aNodeForReturnValue != null)
                        {
                            returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                        }

                        // returnValDoc is non-null exactly when aNodeForReturnValue is, so the
                        // first test guards the InnerText access.
                        if ((aNodeForReturnValue != null) && (returnValDoc.InnerText.CompareTo("0") == 0))
                        {
                            success = true;
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::detachVflashIsoImage(): Success detaching vflash iso - isoimg partition");
                        }
                        else
                        {
                            if (returnValDoc != null)
                            {
                                errorString = "Method invocation returned failure : Error - " + returnValDoc.InnerText;
                            }
                        }
                    }
                    else
                    {
                        errorString = "Executing method DetachISOFromVFlash() failed";
                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "WSManProxy::detachVflashIsoImage() - :" + errorString);
                    }
                }
                catch (Exception ex)
                {
                    errorString = ex.Message;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::detachVflashIsoImage() - Exception:" + errorString);
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::detachVflashIsoImage() - :" + errorString);
            }

            return success;
        }

        /// <summary>
        /// Same detach, reporting through the shared fields. It clears them, uses the private
        /// lookup, and sets _exeStatus to true only on "0"; on every other path _exeStatus stays
        /// false, matching the returned value.
        /// </summary>
        public bool DetachVflashIsoImage()
        {
            bool success = false;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string currMethod = WSMethods.detachvflashisomethod;

            _exeStatus = false;
            _exeStatusMesg = string.Empty;

            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri);

            //Run DetachISOFromVFlash
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod))
            {
                success = false;

                try
                {
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'></p:{0}_INPUT>", currMethod, namespaceuri);


                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {
                        tmpXpath = GetXpathPrefix(oResponseDocument);
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        XmlDataDocument returnValDoc = null;
                        if (aNodeForReturnValue != null)
                        {
                            returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                        }

                        if ((aNodeForReturnValue != null) && (returnValDoc.InnerText.CompareTo("0") == 0))
                        {
                            success = true;
                            _exeStatus = true;
                            _exeStatusMesg += "WSManProxy::detachVflashIsoImage():Success detaching vflash ISOIMG partition";
                        }
                        else
                        {
                            if (returnValDoc != null)
                            {
                                _exeStatusMesg += "Method invocation returned failure : Error - " + returnValDoc.InnerText;
                            }
                        }
                    }
                    else
                    {
                        _exeStatusMesg += "Executing method DetachISOFromVFlash() failed";
                    }
                }
                catch (Exception ex)
                {
                    _exeStatusMesg = _exeStatusMesg + ex.Message + ex.StackTrace;
                }
            }
            else
            {
                _exeStatusMesg += "WSManProxy::detachVflashIsoImage() - :";
            }

            return success;
        }

        /// <summary>
        /// Same shape as DetachVflashIsoImage(out), but invoking the delete method; errorString and
        /// the log carry the outcome.
        /// </summary>
        public bool DeleteVflashIsoImage(out string errorString)
        {
            bool success = false;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            errorString = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string currMethod = WSMethods.deletevflashisomethod;

            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri, out errorString);

            //Run DeleteISOFromVFlash
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod))
            {
                success = false;

                try
                {
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'></p:{0}_INPUT>", currMethod, namespaceuri);


                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {
                        tmpXpath = GetXpathPrefix(oResponseDocument);
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        XmlDataDocument returnValDoc = null;
                        if (aNodeForReturnValue != null)
                        {
                            returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                        }

                        if ((aNodeForReturnValue != null) && (returnValDoc.InnerText.CompareTo("0") == 0))
                        {
                            success = true;
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::deleteVflashIsoImage(): Success deleting vflash iso");
                        }
                        else
                        {
                            if (returnValDoc != null)
                            {
                                errorString = "Method invocation returned failure : Error - " + returnValDoc.InnerText;
                            }
                        }
                    }
                    else
                    {
                        errorString = "Executing method DeleteISOFromVFlash() failed";
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::deleteVflashIsoImage() - :" + errorString);
                    }
                }
                catch (Exception ex)
                {
                    errorString = ex.Message;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::deleteVflashIsoImage() - Exception:" + errorString);
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::deleteVflashIsoImage() - :" + errorString);
            }

            return success;
        }

        /// <summary>
        /// Shared-field variant of the delete. It clears _exeStatus and _exeStatusMesg, appends
        /// each stage's outcome, and sets _exeStatus only when ReturnValue is "0".
        /// </summary>
        public bool DeleteVflashIsoImage()
        {
            bool success = false;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string currMethod = WSMethods.deletevflashisomethod;

            _exeStatus = false;
            _exeStatusMesg = string.Empty;

            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri);

            //Run DeleteISOFromVFlash
            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod))
            {
                success = false;

                try
                {
                    string strInputParameters = String.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'></p:{0}_INPUT>", currMethod, namespaceuri);


                    XmlDocument oResponseDocument = invoke(objSession, instanceuri, currMethod, strInputParameters);

                    if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                    {

                        tmpXpath = GetXpathPrefix(oResponseDocument);
                        xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                        XPathNavigator nav = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs = new XsltArgumentList();
                        xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                        customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                        xp_returnValue.SetContext(customContext);

                        XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                        XmlDataDocument returnValDoc = null;
                        if (aNodeForReturnValue != null)
                        {
                            returnValDoc = new XmlDataDocument();
                            returnValDoc.XmlResolver = null;
                            returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                        }

                        if ((aNodeForReturnValue != null) && (returnValDoc.InnerText.CompareTo("0") == 0))
                        {
                            success = true;
                            _exeStatus = true;
                            _exeStatusMesg += "WSManProxy::deleteVflashIsoImage():Success deleting iso on vflash";
                        }
                        else
                        {
                            if (returnValDoc != null)
                            {
                                _exeStatusMesg += "Method invocation returned failure : Error - " + returnValDoc.InnerText;
                            }
                        }
                    }
                    else
                    {
                        _exeStatusMesg += "Executing method DeleteISOFromVFlash() failed";
                    }
                }
                catch (Exception ex)
                {
                    _exeStatusMesg = _exeStatusMesg + ex.Message + ex.StackTrace;
                }
            }
            else
            {
                _exeStatusMesg += "WSManProxy::deleteVflashIsoImage() - :";
            }

            return success;
        }

        /// <summary>
        /// Asks the OSD service to copy an ISO from a network share onto the card and waits for the
        /// resulting job through InvokeOSDMethod. ShareType is fixed at "2". _exeStatusMesg
        /// receives the final error text (empty on success) and _exeStatus mirrors the returned
        /// bool. If the lookup fails, it returns false with _exeStatusMesg left empty.
        /// </summary>
        public bool DownloadIsoToVFlash(ShareDetails booMediaInfo)
        {
            _exeStatus = false;
            _exeStatusMesg = string.Empty;
            string errorString = string.Empty;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string currMethod = WSMethods.downloadvflashisomethod;

            bool success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri, out errorString);

            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod) && string.IsNullOrEmpty(errorString))
            {
                success = false;


                string strInputParametersWorkgrp = string.Empty;
                string strInputParameterPort = string.Empty;

                // Port and Workgroup elements are added only when set, so an absent value leaves
                // the element out entirely rather than sending it empty. Workgroup is escaped;
                // PortNum is inserted as is.
                if (!string.IsNullOrEmpty(booMediaInfo.PortNum))
                {
                    strInputParameterPort = "<p:Port>" + booMediaInfo.PortNum + "</p:Port>" ; 
                }
                if (!string.IsNullOrEmpty(booMediaInfo.Workgroup))
                {
                    strInputParametersWorkgrp = "<p:Workgroup>" + SecurityElement.Escape(booMediaInfo.Workgroup) + "</p:Workgroup>"; 
                }

                // With no port or workgroup, the document ends with
                // <p:ImageName>name</p:ImageName></p:{method}_INPUT>. When a password is present
                // it is escaped as in bootToNetworkISO, and the share name gets no leading slash
                // here.
                string strInputParameters = string.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' " +
                     "xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'>" +
                     "<p:IPAddress>{2}</p:IPAddress><p:Username>{3}</p:Username><p:Password>{4}</p:Password>" +
                     "<p:ShareName>{5}</p:ShareName><p:ShareType>{6}</p:ShareType><p:ImageName>{7}</p:ImageName>" + 
                     strInputParametersWorkgrp + strInputParameterPort + "</p:{0}_INPUT>", currMethod, namespaceuri, booMediaInfo.IpAddress, booMediaInfo.UserName, booMediaInfo.UserPIN == null ? string.Empty : SecurityElement.Escape(new string(SecureStringHelper.ConvertToUnsecureString(booMediaInfo.UserPIN))), booMediaInfo.ShareName, "2", booMediaInfo.IsoName);
                
                InvokeOSDMethod(instanceuri, currMethod, strInputParameters, out errorString);
                _exeStatusMesg = errorString;

                if (errorString == string.Empty)
                {
                    success = true;
                    _exeStatus = true;
                }

            }

            return success;
        }

        /// <summary>
        /// Boots from the ISO on the card for the given exposure duration, falling back to
        /// WSMANConsts.vflashexposeduration when exposeDuration is null or empty. Returns true only
        /// if InvokeOSDMethod, including its job tracking, ends with an empty error string.
        /// </summary>
        public bool BootToVFlashIso(string exposeDuration, out string errorString)
        {
            errorString = string.Empty;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string currMethod = WSMethods.bootvflashisomethod;
            string tmpExposeDuration = WSMANConsts.vflashexposeduration;
            
            if (!string.IsNullOrEmpty(exposeDuration))
            {
                tmpExposeDuration = exposeDuration;
            }

            bool success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri, out errorString);

            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod) && string.IsNullOrEmpty(errorString))
            {
                success = false;

                string strInputParameters = string.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' " +
                                                           "xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'>" +
                                                           "<p:ExposeDuration>{2}</p:ExposeDuration></p:{0}_INPUT>", currMethod, namespaceuri, tmpExposeDuration);
                InvokeOSDMethod(instanceuri, currMethod, strInputParameters, out errorString);
                
                if (errorString == string.Empty)
                {
                    success = true;
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::bootToVFlashISO() - Unable to get OSD inst:" + errorString);
            }

            return success;
        }

        /// <summary>
        /// Polls a job until its Message is populated. The job reference is the Job element of
        /// oResponseDocument. Polling runs for at most 40 rounds one minute apart, about 40
        /// minutes. xpathPrefix must be in the //prefix: form produced by GetXpathPrefix; for
        /// example, "//n1:" selects "//n1:Job". Returns true only if the message contains "success"
        /// in any letter case, and the outcome text is left in _exeStatusMesg.
        /// </summary>
        public bool CheckVFlashJobStatus(string currJob, XmlDocument oResponseDocument, string xpathPrefix)
        {
            bool jobComplete = false;
            uint retryCount = 0;
            string tmpXpath = xpathPrefix + "Job";
            _exeStatus = false;
            _exeStatusMesg = string.Empty;

            // The Job node is found with a namespace manager made from the reply's first node. Its
            // selectors become the job URI, which is re-read in each round.
            string jobPath = convertSelectorsToURI(oResponseDocument.SelectSingleNode(tmpXpath,CreateNsMgr(oResponseDocument.FirstChild)));

            while (retryCount < 40)
            {
                // The sleep comes before the first Get, so even a job that has already finished
                // costs one minute.
                retryCount++;
                //sleep for 1 min
                Thread.Sleep(60000);

                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + currJob + " Retry #: " + retryCount.ToString() + "Polling job status");
                
                // The same job URI is fetched every round, and each reply is parsed afresh with
                // its own prefix.
                string response = objSession.Get(jobPath,0);

                if (!string.IsNullOrEmpty(response))
                {
                    XmlDocument instResponseDoc = new XmlDocument();
                    instResponseDoc.XmlResolver = null;
                    instResponseDoc.LoadXml(response);

                    //Determine namespace - concerned about WS-Man server programmer who implemented different response
                    string respXpathPrefix = GetXpathPrefix(instResponseDoc);
                    string respNameSpace = getDefinedNamespace(instResponseDoc.FirstChild);

                    XPathNavigator instNav = instResponseDoc.CreateNavigator();
                    XsltArgumentList instXslArgs = new XsltArgumentList();
                    instXslArgs.AddParam("charToCount", string.Empty, instResponseDoc.ToString());
                    CustomContext customContext_eport = new CustomContext(new NameTable(), instXslArgs);
                    customContext_eport.AddNamespace(respNameSpace, instResponseDoc.FirstChild.GetNamespaceOfPrefix(respNameSpace));

                    XPathExpression xp_jobStatus = XPathExpression.Compile(respXpathPrefix + "Message");
                    xp_jobStatus.SetContext(customContext_eport);

                    XPathNavigator messageNode = instNav.SelectSingleNode(xp_jobStatus);
                    if (messageNode != null)
                    {
                        XmlDataDocument messageNodeOuter = new XmlDataDocument();
                        messageNodeOuter.XmlResolver = null;
                        messageNodeOuter.LoadXml(messageNode.OuterXml);

                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "Message node populated - job complete / errored out");
                        // A populated Message ends polling either way. Text containing "success"
                        // (checked lower-cased, so "Success" matches) marks completion; any other
                        // text is kept as the failure message. An empty Message keeps polling.
                        if (!string.IsNullOrEmpty(messageNodeOuter.InnerText))
                        {
                            string message = messageNodeOuter.InnerText.ToLower();
                            if (message.Contains("success"))
                            {
                                jobComplete = true;
                                _exeStatus = true;
                                _exeStatusMesg = currJob + " completed successfully";
                                break;
                            }
                            else
                            {
                                _exeStatusMesg = messageNodeOuter.InnerText;
                                break;
                            }
                        }
                    }
                    else
                    {
                        //keep polling . should break out of the while loop at retry count of 40 anyways..
                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "Job still in progress - message node is null");
                    }
                }
                else
                {
                    // An empty Get reply only records this text. Polling continues, so a later
                    // round can still succeed and overwrite it.
                    _exeStatusMesg = "Unable to get instance of ConcreteJob";
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::checkVFlashJobStatus() " + _exeStatusMesg);
                }
            }

            return jobComplete;
        }

        /// <summary>
        /// Turns the prefix from getDefinedNamespace into the descendant path used in XPath
        /// expressions: prefix "n1" gives "//n1:", and no prefix gives WSMANConsts.defaultPrefix.
        /// Callers append an element name and still have to register the bare prefix in the XPath
        /// context.
        /// </summary>
        private static string GetXpathPrefix(XmlDocument oDocument)
        {
            string xpathPrefix = getDefinedNamespace(oDocument.FirstChild);
            string tmpXpath;

            if (!string.IsNullOrEmpty(xpathPrefix))
            {
                tmpXpath = "//" + xpathPrefix + ":";
            }
            else
            {
                tmpXpath = WSMANConsts.defaultPrefix;
            }

            return tmpXpath;
        }

        /// <summary>
        /// Reads the OSD job instance with the given ID and treats a non-empty Message as the sign
        /// that the job has finished. When finished it returns true, with errorString empty if the
        /// message contains "success" and set to the message otherwise. It returns false while the
        /// message is absent or empty, when the Get reply is empty, or when an exception occurs, so
        /// the caller keeps polling in all those cases.
        /// </summary>
        private bool IsOSDJobComplete(out string errorString, string osdJobID)
        {
            int flags = 0;
            bool success = false;
            errorString = string.Empty;
            
            
            try
            {
                
                // The job URI is formed by appending the ID as the InstanceID selector; the ID is
                // inserted unencoded.
                string uri = WSMANConsts.osdsvcdellbaseuri + "root/dcim/DCIM_OSDConcreteJob?InstanceID=" + osdJobID;

                //GET the OSD job
                string response = objSession.Get(uri, flags);

                if (!string.IsNullOrEmpty(response))
                {
                    XmlDocument oXMLDoc = new XmlDocument();
                    oXMLDoc.XmlResolver = null;
                    oXMLDoc.LoadXml(response);
                    string xpathPrefix = GetXpathPrefix(oXMLDoc);
                    string nameSpace = getDefinedNamespace(oXMLDoc.FirstChild);
                    
                    XPathNavigator nav = oXMLDoc.CreateNavigator();
                    XsltArgumentList xslargs = new XsltArgumentList();
                    xslargs.AddParam("charToCount", string.Empty, oXMLDoc.ToString());
                    CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                    customContext.AddNamespace(nameSpace, oXMLDoc.FirstChild.GetNamespaceOfPrefix(nameSpace));

                    XPathExpression jobStatus = XPathExpression.Compile(xpathPrefix + "Message");
                    jobStatus.SetContext(customContext);

                    XPathNavigator messageNode = nav.SelectSingleNode(jobStatus);
                    if (messageNode != null)
                    {
                        XmlDataDocument messageNodeOuter = new XmlDataDocument();
                        messageNodeOuter.XmlResolver = null;
                        messageNodeOuter.LoadXml(messageNode.OuterXml);

                        if (!string.IsNullOrEmpty(messageNodeOuter.InnerText))
                        {
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "Message node populated - job complete / errored out");
                            string message = messageNodeOuter.InnerText.ToLower();
                            if (message.Contains("success"))
                            {
                                errorString = string.Empty;
                            }
                            else
                            {
                                errorString = messageNodeOuter.InnerText;
                            }

                            success = true;
                        }
                    }
                    else
                    {
                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "Job still in progress - message node is null");
                    }
                }
            }
            catch (Exception ex)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "Failed to enumerate OSD Job", ex);
            }

            
            return success;
        }

        /// <summary>
        /// Runs an OSD method to completion. CallOSDMethods invokes it and, when the service
        /// answers with a job, returns that job's ID and MessageID. An empty job ID ends here, with
        /// errorString coming from the call: empty for a direct "0" success, or the failure
        /// message. If the job's MessageID equals the busy code, the method is reinvoked up to
        /// WSMANConsts.maxRetry times one minute apart until a non-busy job comes back. The
        /// surviving job is then tracked until it finishes.
        /// </summary>
        private void InvokeOSDMethod(string instanceURI, string strMethodName, string strInputParameters, out string errorString)
        {
            errorString = string.Empty;
            string jobID = string.Empty;
            string statusCode = string.Empty;
            const string busyStatusCode = "OSD3";

            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + " Method to Invoke: " + strMethodName);

            jobID = CallOSDMethods(instanceURI, strMethodName, strInputParameters, out errorString, out statusCode);
            if (jobID == string.Empty)
            {
                return;
            }
            
            // statusCode is the job instance's MessageID read in GetOSDConcreteJob. The busy check
            // therefore applies to a job that was actually created, not to the invoke reply
            // itself.
            if (string.Compare(statusCode, busyStatusCode) == 0)
            {
                //Currently in busy state, retry again
                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "Retrying as the system services is currently in use");
                for (int i = 0; i < WSMANConsts.maxRetry; i++)
                {
                    jobID = CallOSDMethods(instanceURI, strMethodName, strInputParameters, out errorString, out statusCode);
                    if ((jobID != string.Empty) && (string.Compare(statusCode, busyStatusCode) != 0))
                    {
                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "Successfully created a OSD job");
                        break;
                    }
                    else
                    {
                        // When every retry stays busy or returns no job ID, the loop ends without
                        // breaking. The last jobID is still tracked below unless it is empty.
                        Thread.Sleep(60 * 1000);
                    }
                }
            }

            // jobID may be empty here if every retry failed; errorString then holds the last
            // retry's error.
            if (jobID != string.Empty)
            {
                // Tracking replaces errorString with the job's own outcome: empty for a success
                // message, the message text otherwise, or "Timeout".
                TrackOSDJobTillCompletion(jobID, out errorString);
            }
        }

        /// <summary>
        /// Runs the partition-from-image method and follows its lifecycle job, querying it up to
        /// three times one minute apart. A JobStatus containing "completed" ends in success unless
        /// it also contains "error". A status containing "failed" or "error" ends with its Message
        /// as errorString. After the third query, a status without "completed" also yields its
        /// Message as the error. errorString stays empty on success.
        /// </summary>
        private void InvokeCreatePartitionUsingImageMethod(string instanceURI, string strMethodName, string strInputParameters, out string errorString)
        {
            errorString = string.Empty;
            string jobID = string.Empty;
            string statusCode = string.Empty;

            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + " Method to Invoke: " + strMethodName);

           // The out argument named jobID receives the MessageID the invoke returned, not a job
           // ID. It is used only to name the failure when no job was produced.
           DCIM_LifecycleJob wsManJob = CallCreatePartitionUsingImageMethod(instanceURI, strMethodName, strInputParameters, out jobID);

           // A null job means the method did not return the status that starts a job (see
           // CallCreatePartitionUsingImageMethod); errorString then names the MessageID it returned.
           if (wsManJob != null)
                {
                    int retryCount = 0;
                    int maximumRetries = 3;
                    string InstanceID = wsManJob.InstanceID;
                    DCIM_LifecycleJob wsManJob1 = null;
                    // Three queries, each followed by a one-minute sleep, take roughly three
                    // minutes; the sleep also follows the last query, before the final check.
                    while (retryCount < maximumRetries)
                    {
                        errorString = string.Empty;
                        wsManJob1 = QueryJobStatusUsingJobID(InstanceID);
                        if (wsManJob1 != null)
                        {
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + " After Querying Create VFlash Partition Job status is " + wsManJob1.JobStatus + " and message is " + wsManJob1.Message);
                            if (wsManJob1.JobStatus.ToLower().Contains("completed"))
                            {
                                if (!wsManJob1.JobStatus.ToLower().Contains("error"))
                                {
                                    DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + " Create VFlash Partition Job completed successfully. " + wsManJob1.Message);
                                    return;
                                }
                                else
                                {
                                    DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Create VFlash Partition Job failed. Details: ");
                                    errorString = wsManJob1.Message ;
                                    DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Message: " + wsManJob1.Message + "\nMessageID: " + wsManJob1.MessageID);
                                    return;
                                }
                            }
                            else if (wsManJob1.JobStatus.ToLower().Contains("failed") || wsManJob1.JobStatus.ToLower().Contains("error"))
                            {
                                errorString = wsManJob1.Message;
                                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Create VFlash Partition Job failed. Details: ");
                                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Message: " + wsManJob1.Message + "\nMessageID: " + wsManJob1.MessageID);
                                return;
                            }
                            else if ((!string.IsNullOrEmpty(wsManJob1.Message)) && (string.Compare(wsManJob1.Message, "NA", true) != 0))
                            {
                                // A status matching none of the words but carrying a real Message
                                // (not empty and not "NA", compared case-insensitively) is logged
                                // and kept as errorString. The next round clears it, so only the
                                // last round's value reaches the check after the loop.
                                errorString = wsManJob1.Message;
                                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Create VFlash Partition Job returned NA. Details: ");
                                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Message: " + wsManJob1.Message + "\nMessageID: " + wsManJob1.MessageID);
                            }
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "Failed to get the status...");
                        }

                        retryCount++;
                        Thread.Sleep(60 * 1000);
                    }
                    // If the final query returned null, nothing is checked here and errorString is
                    // the empty value set at the start of that round.
                    if (wsManJob1 != null)
                    {
                        if (!wsManJob1.JobStatus.ToLower().Contains("completed"))
                        {
                            errorString = wsManJob1.Message;
                            DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Create VFlash Partition Job failed. Details: ");
                            DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Message: " + wsManJob1.Message + "\nMessageID: " + wsManJob1.MessageID);
                        }

                    }
                }
           else
           {
               errorString = "Create VFlash Partition Job failed. MessageID: " + jobID;
           }
        }


        /// <summary>
        /// Invokes a method expected to start a lifecycle job. When ReturnValue is "4096", the
        /// reply is passed to CheckJobStatus and the resulting job object is returned. Any other
        /// code returns null, puts the reply's MessageID into statusCode, and logs Message if
        /// present. Exceptions are caught; they return null and write the shared _exeStatus and
        /// _exeStatusMesg fields.
        /// </summary>
        public DCIM_LifecycleJob CallCreatePartitionUsingImageMethod(string instanceURI, string strMethodName, string strInputParameters, out string statusCode)
        {
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeRebootJobMethod:: Entering the method");
            statusCode = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;

            DCIM_LifecycleJob rebootJob = null;

            try
            {
                XmlDocument oResponseDocument = invoke(objSession, instanceURI, strMethodName, strInputParameters);

                if (oResponseDocument != null)
                {
                    xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);

                    if (!string.IsNullOrEmpty(xpathPrefix))
                    {
                        tmpXpath = "//" + xpathPrefix + ":";
                    }
                    else
                    {
                        tmpXpath = WSMANConsts.defaultPrefix;
                    }

                    XPathNavigator nav = oResponseDocument.CreateNavigator();
                    XsltArgumentList xslargs = new XsltArgumentList();
                    xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                    CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                    customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                    XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                    xp_returnValue.SetContext(customContext);

                    XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                    string returnValue = string.Empty;

                    if (aNodeForReturnValue != null)
                    {
                        XmlDataDocument returnValDoc = new XmlDataDocument();
                        returnValDoc.XmlResolver = null;
                        returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                        returnValue = returnValDoc.InnerText;
                    }

                    // Only "4096" leads to a job. A "0" reply is treated like any other code and
                    // yields null, so callers of this method see it as no job created.
                    if (string.Compare(returnValue, "4096") == 0)
                    {
                        rebootJob = CheckJobStatus(oResponseDocument);
                        if (rebootJob != null)
                        {
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeRebootJobMethod()::Job status:" + rebootJob.JobStatus);
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + strMethodName + "Job failed. Null response from job status.");
                        }
                    }
                    else
                    {
                        XPathNavigator nav1 = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs_Message = new XsltArgumentList();
                        xslargs_Message.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext_Message = new CustomContext(new NameTable(), xslargs_Message);
                        customContext_Message.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_Message = XPathExpression.Compile(tmpXpath + "MessageID");
                        xp_Message.SetContext(customContext_Message);

                        // Message is looked up, with its own context, only when a MessageID
                        // exists. MessageID becomes statusCode; Message is only logged.
                        XPathNavigator nodeMessage = nav.SelectSingleNode(xp_Message);
                        if (nodeMessage != null)
                        {
                            XPathNavigator nav2 = oResponseDocument.CreateNavigator();
                            XsltArgumentList xslargs_MessageDet = new XsltArgumentList();
                            xslargs_MessageDet.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                            CustomContext customContext_MessageDet = new CustomContext(new NameTable(), xslargs_MessageDet);
                            customContext_MessageDet.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                            XPathExpression xp_MessageDet = XPathExpression.Compile(tmpXpath + "Message");
                            xp_MessageDet.SetContext(customContext_MessageDet);

                            XPathNavigator nodeMessageDet = nav2.SelectSingleNode(xp_MessageDet);

                            XmlDataDocument tmpXMLDoc = new XmlDataDocument();
                            tmpXMLDoc.XmlResolver = null;
                            tmpXMLDoc.LoadXml(nodeMessage.OuterXml);
                            statusCode = tmpXMLDoc.InnerText;

                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "InvokeRebootJobMethod():: Invoking job failed Details: \r\nMessageID: " + statusCode);
                            if (nodeMessageDet != null)
                            {
                                XmlDataDocument nodeMessageDetOuter = new XmlDataDocument();
                                nodeMessageDetOuter.XmlResolver = null;
                                nodeMessageDetOuter.LoadXml(nodeMessageDet.OuterXml);
                                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "InvokeRebootJobMethod():: Message: " + nodeMessageDetOuter.InnerText);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "InvokeRebootJobMethod()::Exception in invoking RebootJob", ex);

                _exeStatus = false;
                _exeStatusMesg = ex.Message;

            }

            return rebootJob;
        }

        /// <summary>
        /// Invokes an OSD method once and classifies the reply by ReturnValue. "0" is a finished
        /// success and returns an empty job ID. "4096" means a job was started: after a one-minute
        /// pause the job instance is fetched, its InstanceID is returned and its MessageID goes
        /// into statusCode. "2" is a failure, with MessageID in statusCode and Message in
        /// errorString. Any other code returns empty values; a null or childless reply, or an
        /// exception, sets errorString.
        /// </summary>
        private string CallOSDMethods(string instanceURI, string strMethodName, string strInputParameters, out string errorString, out string statusCode)
        {
            string namespaceuri = string.Empty;
            string xpathPrefix = string.Empty;
            string tmpXpath = string.Empty;
            string jobID = string.Empty;
            statusCode = string.Empty;
            errorString = string.Empty;

            try
            {
                XmlDocument oResponseDocument = invoke(objSession, instanceURI, strMethodName, strInputParameters);

                if (oResponseDocument != null && oResponseDocument.HasChildNodes)
                {
                    xpathPrefix = getDefinedNamespace(oResponseDocument.FirstChild);
                    tmpXpath = GetXpathPrefix(oResponseDocument);

                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::CallOSDMethods(): XML output" + oResponseDocument.InnerXml);

                    string returnValue = string.Empty;

                    XPathNavigator nav = oResponseDocument.CreateNavigator();
                    XsltArgumentList xslargs = new XsltArgumentList();
                    xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                    CustomContext customContext = new CustomContext(new NameTable(), xslargs);
                    customContext.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                    XPathExpression xp_returnValue = XPathExpression.Compile(tmpXpath + "ReturnValue");
                    xp_returnValue.SetContext(customContext);

                    XPathNavigator aNodeForReturnValue = nav.SelectSingleNode(xp_returnValue);
                    
                    if (aNodeForReturnValue != null)
                    {
                        XmlDataDocument returnValDoc = new XmlDataDocument();
                        returnValDoc.XmlResolver = null;
                        returnValDoc.LoadXml(aNodeForReturnValue.OuterXml);
                        returnValue = returnValDoc.InnerText;
                    }

                    // aNodeForReturnValue is tested here, but the next two branches compare
                    // returnValue directly. A missing node leaves returnValue empty, which matches
                    // neither.
                    if ((aNodeForReturnValue != null) && (returnValue.CompareTo("0") == 0))
                    {
                        errorString = string.Empty;
                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::CallOSDMethods():Success ");
                    }
                    else if (returnValue.CompareTo("4096") == 0)
                    {
                        errorString = string.Empty;
                        //Successful invocation - but needs to wait to track the OSD job
                        //sleep for a minute
                        Thread.Sleep(60 * 1000);
                        // GetOSDConcreteJob receives the //prefix: path so it can find the Job
                        // element in this reply, and its errorString replaces the empty one just
                        // set.
                        jobID = GetOSDConcreteJob(oResponseDocument, tmpXpath, out errorString, out statusCode);
                    }
                    else if (returnValue.CompareTo("2") == 0)
                    {
                        //Invocation failed
                        XPathNavigator nav1 = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs_Message = new XsltArgumentList();
                        xslargs_Message.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext_Message = new CustomContext(new NameTable(), xslargs_Message);
                        customContext_Message.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_Message = XPathExpression.Compile(tmpXpath + "MessageID");
                        xp_Message.SetContext(customContext_Message);

                        XPathNavigator nodeMessage = nav1.SelectSingleNode(xp_Message);

                        XPathNavigator nav2 = oResponseDocument.CreateNavigator();
                        XsltArgumentList xslargs_MessageDet = new XsltArgumentList();
                        xslargs_MessageDet.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
                        CustomContext customContext_MessageDet = new CustomContext(new NameTable(), xslargs_MessageDet);
                        customContext_MessageDet.AddNamespace(xpathPrefix, oResponseDocument.FirstChild.GetNamespaceOfPrefix(xpathPrefix));

                        XPathExpression xp_MessageDet = XPathExpression.Compile(tmpXpath + "Message");
                        xp_MessageDet.SetContext(customContext_MessageDet);

                        XPathNavigator nodeMessageDet = nav2.SelectSingleNode(xp_MessageDet);

                        XmlDocument tmpXMLDoc = new XmlDocument();
                        tmpXMLDoc.XmlResolver = null;
                        tmpXMLDoc.LoadXml(nodeMessage.OuterXml);
                        statusCode = tmpXMLDoc.InnerText;

                        // The readable Message becomes errorString and the MessageID becomes
                        // statusCode. No job ID is produced, so InvokeOSDMethod returns right
                        // after this call with this error.
                        XmlDataDocument nodeMessageOuter = new XmlDataDocument();
                        nodeMessageOuter.XmlResolver = null;
                        nodeMessageOuter.LoadXml(nodeMessageDet.OuterXml);

                        errorString = nodeMessageOuter.InnerText;
                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "Method Invocation Failed Details :");
                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "Method Name :" + strMethodName);
                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "Message ID :" + statusCode);
                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "Message :" + errorString);
                    }
                }
                else
                {
                    errorString = "Executing method " + strMethodName + " failed";
                    DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + errorString);
                }
            }
            catch (Exception ex)
            {
                errorString = ex.Message;
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "Exception in method: " + errorString, ex);
            }

            return jobID;
        }

        /// <summary>
        /// Polls IsOSDJobComplete up to 50 times, sleeping one minute after each unfinished poll,
        /// then makes one last check, so a job has about 50 minutes to produce a message. When a
        /// poll reports completion, errorString is that poll's result. If the last check still
        /// finds no message, errorString becomes "Timeout".
        /// </summary>
        private void TrackOSDJobTillCompletion(string osdJobID, out string errorString)
        {
            errorString = string.Empty;
            int retryCount = 0;
            int maximumRetries = 50;

            while (retryCount < maximumRetries)
            {
                if (IsOSDJobComplete(out errorString, osdJobID))
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "TrackosdJob:got the status...");
                    return;
                }
                else
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "TrackosdJob:Job still running...");
                }

                retryCount++;
                Thread.Sleep(60 * 1000);
            }

            if (IsOSDJobComplete(out errorString, osdJobID))
            {
                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "OSD Job completed successfully. ");
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "OSD Job failed. Details: ");
                errorString = "Timeout";
            }
        }

        /// <summary>
        /// Follows the Job reference in a method reply to the job instance. The element at
        /// xpathPrefix + "Job" is reloaded on its own, its selectors are converted to a URI, and a
        /// Get on that URI yields the instance. The instance's InstanceID is returned as the job ID
        /// and its MessageID is put into statusCode; each stays empty when its element is missing.
        /// xpathPrefix must be in the //prefix: form.
        /// </summary>
        public string GetOSDConcreteJob(XmlDocument oResponseDocument, string xpathPrefix, out string errorString, out string statusCode)
        {
            errorString = string.Empty;
            statusCode = string.Empty;
            string jobID = string.Empty;
            string tmpXpath = xpathPrefix + "Job";
            string eportURI = string.Empty;

            string nameSpace = getDefinedNamespace(oResponseDocument.FirstChild);
            
            XPathNavigator nav1 = oResponseDocument.CreateNavigator();
            XsltArgumentList xslargs = new XsltArgumentList();
            xslargs.AddParam("charToCount", string.Empty, oResponseDocument.ToString());
            CustomContext customContext = new CustomContext(new NameTable(), xslargs);
            customContext.AddNamespace(nameSpace, oResponseDocument.FirstChild.GetNamespaceOfPrefix(nameSpace));

            XPathExpression xp_jobNode = XPathExpression.Compile(tmpXpath);
            xp_jobNode.SetContext(customContext);

            XPathNavigator nodeJobNode = nav1.SelectSingleNode(xp_jobNode);
            XmlDataDocument nodeJobNodeOuter = null;
            if (nodeJobNode != null)
            {
                nodeJobNodeOuter = new XmlDataDocument();
                nodeJobNodeOuter.XmlResolver = null;
                nodeJobNodeOuter.LoadXml(nodeJobNode.OuterXml);
            }

            if (nodeJobNodeOuter != null)
            {
                // If the response has no Job element, eportURI stays empty and the Get below runs
                // with an empty URI; its failure becomes errorString in the catch below.
                eportURI = convertSelectorsToURI(nodeJobNodeOuter.DocumentElement);
            }

            //Now get this instance of concrete job
            try
            {
                string response = objSession.Get(eportURI, 0);
                if (!string.IsNullOrEmpty(response))
                {
                    XmlDocument instResponseDoc = new XmlDocument();
                    instResponseDoc.XmlResolver = null;
                    instResponseDoc.LoadXml(response);
                    // The job instance is a separate document, so its prefix is determined afresh
                    // instead of reusing the reply's.
                    string xpathPrefixNew = GetXpathPrefix(instResponseDoc);
                    string nameSpaceNew = getDefinedNamespace(instResponseDoc.FirstChild);

                    XPathNavigator nav_msgID = instResponseDoc.CreateNavigator();
                    XsltArgumentList xslargs_msgID = new XsltArgumentList();
                    xslargs_msgID.AddParam("charToCount", string.Empty, instResponseDoc.ToString());
                    CustomContext customContext_msgID = new CustomContext(new NameTable(), xslargs_msgID);
                    customContext_msgID.AddNamespace(nameSpaceNew, instResponseDoc.FirstChild.GetNamespaceOfPrefix(nameSpaceNew));

                    XPathExpression xp_msgID = XPathExpression.Compile(xpathPrefixNew + "MessageID");
                    xp_msgID.SetContext(customContext_msgID);

                    XPathNavigator nodeMsgID = nav_msgID.SelectSingleNode(xp_msgID);
                    XmlDataDocument nodeMsgIDOuter = null;
                    if (nodeMsgID != null)
                    {
                        nodeMsgIDOuter = new XmlDataDocument();
                        nodeMsgIDOuter.XmlResolver = null;
                        nodeMsgIDOuter.LoadXml(nodeMsgID.OuterXml);
                        statusCode = nodeMsgIDOuter.InnerText;
                    }

                    XPathNavigator nav_InstanceID = instResponseDoc.CreateNavigator();
                    XsltArgumentList xslargs_instID = new XsltArgumentList();
                    xslargs_instID.AddParam("charToCount", string.Empty, instResponseDoc.ToString());
                    CustomContext customContext_instID = new CustomContext(new NameTable(), xslargs_instID);
                    customContext_instID.AddNamespace(nameSpaceNew, instResponseDoc.FirstChild.GetNamespaceOfPrefix(nameSpaceNew));

                    XPathExpression xp_InstanceID = XPathExpression.Compile(xpathPrefixNew + "InstanceID");
                    xp_InstanceID.SetContext(customContext_instID);

                    XPathNavigator nodeInstanceID = nav_InstanceID.SelectSingleNode(xp_InstanceID);
                    if (nodeInstanceID != null)
                    {
                        XmlDataDocument nodeInstanceIDOuter = new XmlDataDocument();
                        nodeInstanceIDOuter.XmlResolver = null;
                        nodeInstanceIDOuter.LoadXml(nodeInstanceID.OuterXml);
                        jobID = nodeInstanceIDOuter.InnerText;
                    }
                }
                else
                {
                    errorString = "Unable to get instance of ConcreteJob";
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + errorString);
                }
            }
            catch (Exception ex)
            {
                errorString = ex.Message;
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "Exception in method: " + ex.ToString(), ex);
            }

            return jobID;
        }
        /// <summary>
        /// This overload uses share type "2", the same default as bootToNetworkISO.
        /// </summary>
        public string ConnectRFSISOImage(ShareDetails bootMediaInfo)
        {
            return ConnectRFSISOImage(bootMediaInfo, "2");
        }

        /// <summary>
        /// Connects an ISO on a network share through the OSD service's RFS connect method and
        /// waits through InvokeOSDMethod. It returns the error text, empty on success. Unlike
        /// bootToNetworkISO, the share name always gets a leading slash whatever shareType is, so
        /// "iso" becomes "/iso".
        /// </summary>
        public string ConnectRFSISOImage(ShareDetails bootMediaInfo, string shareType)
        {
            string errorString = string.Empty;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string currMethod = WSMethods.ConnectRFSISOImageMethod;



            bool success = false;

            success = getOSDServiceInstanceInfo(out namespaceuri, out instanceuri, out errorString);

            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod) && string.IsNullOrEmpty(errorString))
            {
                success = false;

                try
                {
                    // The password is escaped after leaving the SecureString and the workgroup is
                    // escaped; the other share fields are inserted as given. This input is not
                    // logged, so no log-safe copy is built.
                    string strInputParameters = string.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'>" +
                        "<p:IPAddress>{2}</p:IPAddress><p:ShareName>/{3}</p:ShareName><p:ShareType>{4}</p:ShareType><p:Username>{5}</p:Username><p:Password>{6}</p:Password>" +
                        "<p:ImageName>{7}</p:ImageName><p:Workgroup>{8}</p:Workgroup></p:{0}_INPUT>", currMethod, namespaceuri, bootMediaInfo.IpAddress, bootMediaInfo.ShareName, shareType, bootMediaInfo.UserName,
                        bootMediaInfo.UserPIN == null ? string.Empty : SecurityElement.Escape(new string(SecureStringHelper.ConvertToUnsecureString(bootMediaInfo.UserPIN))), bootMediaInfo.IsoName, SecurityElement.Escape(bootMediaInfo.Workgroup));

                    InvokeOSDMethod(instanceuri, currMethod, strInputParameters, out errorString);
                }
                catch (Exception ex)
                {
                    errorString = ex.Message;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::bootToNetworkISO() - Exception:" + errorString);
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::bootToNetworkISO() - :" + errorString);
            }

            return errorString;
        }

        /// <summary>
        /// This overload uses shareType "2".
        /// </summary>
        public string CreatePartitionUsingImage(ShareDetails bootMediaInfo, string PartitionIndex, string OSVolumeLabel)
        {
            return CreatePartitionUsingImage(bootMediaInfo, PartitionIndex, OSVolumeLabel, "2");
        }

        /// <summary>
        /// Creates a partition from an image on a network share through the persistent storage
        /// service, then follows the lifecycle job via InvokeCreatePartitionUsingImageMethod. It
        /// returns the error text, empty on success. PartitionType is fixed at "3", and SharePath
        /// always gets a leading slash.
        /// </summary>
        public string CreatePartitionUsingImage(ShareDetails bootMediaInfo, string PartitionIndex, string OSVolumeLabel,string shareType)
        {
            string errorString = string.Empty;
            string namespaceuri = string.Empty;
            string instanceuri = string.Empty;
            string currMethod = WSMethods.CreatePartitionUsingImageMethod;



            bool success = false;
            string PartitionType = "3";

            success = getPersistentStorageServiceInstanceInfo(out namespaceuri, out instanceuri, out errorString);

            if (success && !string.IsNullOrEmpty(namespaceuri) && !string.IsNullOrEmpty(instanceuri) && !string.IsNullOrEmpty(currMethod) && string.IsNullOrEmpty(errorString))
            {
                success = false;

                try
                {
                    // Index, volume label, IP address, share path and image name go in unescaped;
                    // workgroup and password are escaped. The share goes into a SharePath element
                    // here, not ShareName as in the OSD methods.
                    string strInputParameters = string.Format(@"<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p='{1}' xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'>" +
                        "<p:PartitionIndex>{2}</p:PartitionIndex><p:PartitionType>{3}</p:PartitionType><p:OSVolumeLabel>{4}</p:OSVolumeLabel><p:IPAddress>{5}</p:IPAddress>" +
                        "<p:ShareType>{6}</p:ShareType><p:SharePath>/{7}</p:SharePath><p:ImageName>{8}</p:ImageName><p:Workgroup>{9}</p:Workgroup>" +
                        "<p:Username>{10}</p:Username><p:Password>{11}</p:Password></p:{0}_INPUT>", currMethod, namespaceuri, PartitionIndex, PartitionType, OSVolumeLabel, bootMediaInfo.IpAddress, shareType, bootMediaInfo.ShareName, bootMediaInfo.IsoName, SecurityElement.Escape(bootMediaInfo.Workgroup), bootMediaInfo.UserName,
                        bootMediaInfo.UserPIN == null ? string.Empty : SecurityElement.Escape(new string(SecureStringHelper.ConvertToUnsecureString(bootMediaInfo.UserPIN))));

                    InvokeCreatePartitionUsingImageMethod(instanceuri, currMethod, strInputParameters, out errorString);

                }
                catch (Exception ex)
                {
                    errorString = ex.Message;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::bootToNetworkISO() - Exception:" + errorString);
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::bootToNetworkISO() - :" + errorString);
            }

            return errorString;
        }

        /// <summary>
        /// Fetches a lifecycle job by InstanceID and deserializes the reply into DCIM_LifecycleJob.
        /// It returns null if the Get reply is empty or anything throws. The URI carries the CIM
        /// namespace as an extra selector; for example, ID J1 gives
        /// ...DCIM_LifecycleJob?InstanceID=J1+__cimnamespace=root/dcim. In a simulated setup the
        /// root/dcim path form is used instead.
        /// </summary>
        public DCIM_LifecycleJob QueryJobStatusUsingJobID(string jobID)
        {
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::QueryJobStatusUsingJobID() Querying for the JOB with ID:" + jobID);
            DCIM_LifecycleJob returnObjDCIMJob = null;
            try
            {
                string uri = WSMANConsts.osdsvcdellbaseuri + "DCIM_LifecycleJob?InstanceID=" + jobID + "+__cimnamespace=root/dcim";
                if (WSMANConsts.IsSimulatedSetup)
                {
                    uri = WSMANConsts.osdsvcdellbaseuri + "root/dcim/DCIM_LifecycleJob?InstanceID=" + jobID;
                }
                string response = objSession.Get(uri, 0);

                // In simulated setups, the reply's resource namespace is rewritten to another
                // schema namespace and one exact run of attributes is removed, so the text matches
                // what deserialization into DCIM_LifecycleJob expects. The second Replace matches
                // only if those attributes appear in exactly that order and quoting.
                if (WSMANConsts.IsSimulatedSetup)
                {
                    response = response.Replace("http://schemas.microsoft.com/wbem/wsman/1/wmi/root/dcim", "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2");
                    response = response.Replace("xmlns:cim=\"http://schemas.dmtf.org/wbem/wscim/1/common\" xsi:type=\"p:DCIM_LifecycleJob_Type\" xml:lang=\"en-US\"", string.Empty);
                }

                if (!string.IsNullOrEmpty(response))
                {
                    StringReader strResponse = new StringReader(response);
                    // The reply text is wrapped in a StringReader and passed to
                    // Deserialze<DCIM_LifecycleJob>. Any exception there is caught below and
                    // leaves the result null.
                    returnObjDCIMJob = Deserialze<DCIM_LifecycleJob>(strResponse);

                }
                else
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::QueryJobStatusUsingJobID() - Unable to get instance of ConcreteJob");
                }
            }
            catch (Exception exp)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::QueryJobStatusUsingJobID() Exception in the method: " + exp.Message);
            }
            return returnObjDCIMJob;
        }
        /// <summary>
        /// Sets the attach-mode attribute through InvokeApplyAttributes and waits for the resulting
        /// job, querying it up to three times one minute apart. A completed status without "error"
        /// returns with errorString empty. A status containing "failed" or "error" returns its
        /// Message. If no job was created, errorString keeps InvokeApplyAttributes' text.
        /// </summary>
        public void SetAttachMode(out string errorString)
        {
            errorString = string.Empty;
            string jobID = string.Empty;
            string statusCode = string.Empty;
           
            DCIM_LifecycleJob wsManJob = InvokeApplyAttributes(out errorString);

            if (wsManJob != null)
            {
                int retryCount = 0;
                int maximumRetries = 3;
                string InstanceID = wsManJob.InstanceID;
                DCIM_LifecycleJob wsManJob1 = null;
                while (retryCount < maximumRetries)
                {
                    errorString = string.Empty;
                    wsManJob1 = QueryJobStatusUsingJobID(InstanceID);
                    if (wsManJob1 != null)
                    {
                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + " After Querying Apply Attributes Job status is " + wsManJob1.JobStatus + " and message is " + wsManJob1.Message);
                        if (wsManJob1.JobStatus.ToLower().Contains("completed"))
                        {
                            if (!wsManJob1.JobStatus.ToLower().Contains("error"))
                            {
                                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + " Apply Attributes Job completed successfully. " +  wsManJob1.Message);
                                return;
                            }
                            else
                            {
                                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Apply Attributes Job failed. Details: ");
                                errorString = wsManJob1.Message;
                                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Message: " + wsManJob1.Message + "\nMessageID: " + wsManJob1.MessageID);
                                return;
                            }
                        }
                        else if (wsManJob1.JobStatus.ToLower().Contains("failed") || wsManJob1.JobStatus.ToLower().Contains("error"))
                        {
                            errorString = wsManJob1.Message;
                            DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Apply Attributes Job failed. Details: ");
                            DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Message: " + wsManJob1.Message + "\nMessageID: " + wsManJob1.MessageID);
                            return;
                        }
                    }
                    else
                    {
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "Failed to get the status...");
                    }

                    retryCount++;
                    Thread.Sleep(60 * 1000);
                }
                // After three rounds, a last known status without "completed" becomes a failure
                // carrying its Message. If the final query returned null, errorString is the empty
                // value that round set.
                if (wsManJob1 != null)
                {
                    if (!wsManJob1.JobStatus.ToLower().Contains("completed"))
                    {
                        errorString = wsManJob1.Message;
                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Apply Attributes Job failed. Details: ");
                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + " Message: " + wsManJob1.Message + "\nMessageID: " + wsManJob1.MessageID);
                    }

                }
            }
            
        }

        /// <summary>
        /// Same instance lookup as the other public service lookups, but against the card service
        /// class. The first item's endpoint-reference selectors give instanceuri, and its first
        /// child element's namespace gives namespaceuri. success is true only when both are found.
        /// </summary>
        public bool getIDRACCardServiceInstanceInfo(out string namespaceuri, out string instanceuri, out string errorString)
        {
            bool success = false;
            errorString = string.Empty;
            namespaceuri = string.Empty;
            instanceuri = string.Empty;


            string nsUri = WSMANConsts.baseuri + "root/dcim/DCIM_iDRACCardService";

            try
            {
                IWSManEnumerator responses = (IWSManEnumerator)objSession.Enumerate(nsUri, string.Empty, string.Empty, objWsman.EnumerationFlagReturnObjectAndEPR());
                if (responses != null)
                {
                    XmlDocument[] unParsedResponse = GetResponseItems(responses);
                    if (unParsedResponse != null && unParsedResponse.Length > 0)
                    {

                        string tempInst = convertSelectorsToURI(unParsedResponse[0].SelectSingleNode("//wsa:EndpointReference", CreateNsMgr(unParsedResponse[0].DocumentElement)));
                        if (string.IsNullOrEmpty(tempInst))
                        {
                            errorString = "iDRACCardService Instance URI is NULL or empty";
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getIDRACCardServiceInstanceInfo() - " + errorString);
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::getIDRACCardServiceInstanceInfo() - OSD URI: " + tempInst);
                            instanceuri = tempInst;

                            XmlNode[] xmlNodes = new XmlNode[unParsedResponse.Length];
                            if (xmlNodes.Length > 0)
                            {
                                int i = 0;
                                foreach (XmlDocument xmlDoc in unParsedResponse)
                                {
                                    xmlNodes[i++] = xmlDoc.DocumentElement;
                                }

                                //to support clients supporting userDefined namespaces
                                namespaceuri = xmlNodes[0].FirstChild.NamespaceURI;

                                success = true;

                            }
                            else
                            {
                                errorString = "Unable to parse responses for IDRACCardService NS uri";
                                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getIDRACCardServiceInstanceInfo():" + errorString);
                            }
                        }
                    }
                }
                else
                {
                    errorString = "Unable to enumerate instances of IDRACCardService service";
                }

            }
            catch (Exception ex)
            {
                errorString = ex.Message + ex.StackTrace;
            }
            return success;
        }

        /// <summary>
        /// Starts an attribute-apply job through InvokeLifecycleJob with one target, attribute name
        /// and value. The URI passed is the service class's resource URI, not an instance URI from
        /// a lookup. An exception becomes errorString with a null return; otherwise the job object
        /// from InvokeLifecycleJob is returned unchanged.
        /// </summary>
        public DCIM_LifecycleJob InvokeApplyAttributes(out string errorString)
        {

            DCIM_LifecycleJob wsManJob = null;
            errorString = string.Empty;
            string instanceURI = string.Empty;

            instanceURI = WSMANConsts.baseuri + "root/dcim/DCIM_iDRACCardService";

            //parameters
            Dictionary<string, string> propertyList = new Dictionary<string, string>()
                {
                    {"Target", "iDRAC.Embedded.1"},
                    {"AttributeName", "RFS.1#AttachMode"},
                    {"AttributeValue", "Attach"}
                };

           
                try
                {
                    wsManJob = InvokeLifecycleJob(WSMethods.ApplyAttributes, instanceURI, propertyList);

                }
                catch (Exception exp)
                {
                    errorString = exp.Message;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxyForOSD::InvokeApplyAttributes() - An Exception Occurred." + exp.Message);
                }
            

            return wsManJob;
        }
    }
}
