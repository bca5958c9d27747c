/*
 * Wraps Lifecycle Controller method calls made over the WS-Management session inherited from
 * WSManProxyBase. GenerateSetLCAttributeString builds the XML input body for an attribute-setting
 * method from name/value pairs and parses it once to reject malformed markup.
 * InvokeImportExportMethod sends a method call and reads ReturnValue from the reply. When that
 * value is 4096, it passes the whole reply to the base class's CheckJobStatus to get a
 * DCIM_LifecycleJob. Otherwise it reports the reply's MessageID through its out parameter and logs
 * the Message text. Failures are logged and recorded in the shared _exeStatusMesg field instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Text;

using Utilities;

using DLC.ConfigUtility.Common;
using DLC.ConfigUtility.Types;

namespace wsmanutilities
{
    public class WSManLCManagement : WSManProxyBase
    {
        const string LICENSE_PRESENT_VALUE = "Yes";
        const string LICENSE_ATTRB_NAME = "Licensed";

        public WSManLCManagement(string ipAddr, AuthInfo authInfo) : base(ipAddr, authInfo)
        {
        }

        public WSManLCManagement(string ipAddr, AuthInfo authInfo, string logPrefix) : base(ipAddr, authInfo, logPrefix)
        {
        }

        /// <summary>
        /// Builds on an existing session object instead of an address and credentials.
        /// </summary>
        public WSManLCManagement(WSManAutomation.IWSManSession session) : base(session)
        {
        }

        /// <summary>
        /// Returns the input XML as a string, or null if it is not well formed. For example,
        /// methodName "M" with the pair ("A","1") gives &lt;p:M_INPUT xmlns:p='ns'
        /// &gt;&lt;p:AttributeName&gt;A&lt;/p:AttributeName&gt;&lt;p:AttributeValue&gt;1&lt;/p:AttributeValue&gt;&lt;/p:M_INPUT&gt;.
        /// Each pair adds one name element and one value element, in array order.
        /// </summary>
        string GenerateSetLCAttributeString(KeyValuePair<string, string>[] Attributes, string nameSpaceUri, string methodName)
        {
            StringBuilder formattedStr = new StringBuilder();
            formattedStr.Append(string.Format("<p:{0}_INPUT xmlns:p='{1}' >", methodName, nameSpaceUri));
            // Keys and values are inserted verbatim with no escaping, so a value containing '<' or
            // '&' makes the parse below fail and the method return null. An empty array yields
            // only the wrapper element. This loop runs before the try, so a null array throws to
            // the caller.
            foreach (KeyValuePair<string, string> attrb in Attributes)
            {
                formattedStr.Append(string.Format("<p:AttributeName>{0}</p:AttributeName><p:AttributeValue>{1}</p:AttributeValue>", attrb.Key, attrb.Value));
            }
            formattedStr.Append(string.Format("</p:{0}_INPUT>", methodName));

            // Load as an Xml doc to validate the formed string
            XmlDocument myDoc = new XmlDocument();
            myDoc.XmlResolver = null; // Flag for xml injection vulnerability.
            try
            {
                // The parse only checks that the XML is well formed. The parsed document is
                // discarded, and the original string is returned.
                myDoc.LoadXml(formattedStr.ToString());
            }
            catch(Exception ex)
            {
                DLCUtilLogger.Instance.Error(_logPrefix + "GenerateSetLCAttributeString: Exception while creating wsman input", ex);
                return null;
            }
            return formattedStr.ToString();
        }

        /// <summary>
        /// Returns a job only when the device answers with ReturnValue 4096; every other path
        /// returns null. statusCode stays empty unless a non-job reply carries a MessageID element.
        /// </summary>
        public DCIM_LifecycleJob InvokeImportExportMethod(string instanceUri, string methodName, string strInputParameters, out string statusCode)
        {
            XmlDocument outputXmlDoc;
            string xPathprefix = string.Empty, nameSpace = string.Empty;
            statusCode = string.Empty;
            DCIM_LifecycleJob job = null;
            try
            {
                DLCUtilLogger.Instance.Info(_logPrefix + "InvokeImportExportMethod():: Invoking method " + methodName);
                outputXmlDoc = invoke(objSession, instanceUri, methodName, strInputParameters);
                if (outputXmlDoc != null)
                {
                    // The prefix declared on the reply's first child builds a search prefix. For
                    // example, "n1" gives "//n1:", so the lookup becomes "//n1:ReturnValue". With
                    // no prefix, the default prefix constant is used.
                    nameSpace = getDefinedNamespace(outputXmlDoc.FirstChild);

                    if (!string.IsNullOrEmpty(nameSpace))
                    {
                        xPathprefix = "//" + nameSpace + ":";
                    }
                    else
                    {
                        xPathprefix = WSMANConsts.defaultPrefix;
                    }
                    XPathNavigator tempNavigator = outputXmlDoc.CreateNavigator();
                    XsltArgumentList arguments = new XsltArgumentList();
                    arguments.AddParam("charToCount", String.Empty, outputXmlDoc.ToString());
                    // The context maps the reply's prefix to its namespace URI, which lets the
                    // prefixed XPath below resolve against the reply.
                    CustomContext context = new CustomContext(new NameTable(), arguments);
                    context.AddNamespace(nameSpace, outputXmlDoc.FirstChild.GetNamespaceOfPrefix(nameSpace));

                    XPathExpression expr = XPathExpression.Compile(xPathprefix + "ReturnValue");
                    expr.SetContext(context);
                    XPathNavigator MessageNode = tempNavigator.SelectSingleNode(expr);

                    string returnValue = String.Empty;
                    if (MessageNode != null)
                    {
                        // The node's OuterXml is reparsed so that InnerText gives only its text.
                        // For example, <n1:ReturnValue>4096</n1:ReturnValue> yields "4096". If
                        // ReturnValue is missing, returnValue stays empty.
                        XmlDataDocument myDoc = new XmlDataDocument();
                        myDoc.XmlResolver = null; // Flag for xml injection vulnerability.
                        myDoc.LoadXml(MessageNode.OuterXml);
                        returnValue = myDoc.InnerText;
                    }

                    // 4096 means the method created a job. Any other value, including an empty
                    // one, goes to the MessageID/Message branch below.
                    if (String.Compare(returnValue, "4096") == 0)
                    {
                        DLCUtilLogger.Instance.Debug(_logPrefix + "InvokeImportExportMethod():: Method invocation returned a job checking for the status of the job now.");
                        job = CheckJobStatus(outputXmlDoc);
                        if (job != null)
                        {
                            DLCUtilLogger.Instance.Debug(_logPrefix + "InvokeImportExportMethod()::Job status:" + job.JobStatus);
                        }
                        else
                            DLCUtilLogger.Instance.Error(_logPrefix + methodName + "Job failed. Null response from job status.");
                    }
                    else
                    {
                        // A fresh navigator and namespace context are built for each element
                        // lookup, using the same prefix mapping.
                        XPathNavigator MessageIDNavigator = outputXmlDoc.CreateNavigator();
                        XsltArgumentList MessageIDarguments = new XsltArgumentList();
                        MessageIDarguments.AddParam("charToCount", String.Empty, outputXmlDoc.ToString());
                        CustomContext MessageIDcontext = new CustomContext(new NameTable(), MessageIDarguments);
                        MessageIDcontext.AddNamespace(nameSpace, outputXmlDoc.FirstChild.GetNamespaceOfPrefix(nameSpace));

                        XPathExpression MessageIDexpr = XPathExpression.Compile(xPathprefix + "MessageID");
                        MessageIDexpr.SetContext(MessageIDcontext);
                        XPathNavigator messageIDnode = MessageIDNavigator.SelectSingleNode(MessageIDexpr);

                        XmlDataDocument myMessageIDDoc = null;
                        if (messageIDnode != null)
                        {
                            myMessageIDDoc = new XmlDataDocument();
                            myMessageIDDoc.XmlResolver = null; // Flag for xml injection vulnerability.
                            myMessageIDDoc.LoadXml(messageIDnode.OuterXml);
                        }

                        if (myMessageIDDoc != null)
                        {
                            // Only MessageID is handed back to the caller. The Message text is
                            // only logged.
                            statusCode = myMessageIDDoc.InnerText;
                            XPathNavigator MessageNavigator = outputXmlDoc.CreateNavigator();
                            XsltArgumentList Messagearguments = new XsltArgumentList();
                            Messagearguments.AddParam("charToCount", String.Empty, outputXmlDoc.ToString());
                            CustomContext Messagecontext = new CustomContext(new NameTable(), Messagearguments);
                            Messagecontext.AddNamespace(nameSpace, outputXmlDoc.FirstChild.GetNamespaceOfPrefix(nameSpace));

                            XPathExpression Messageexpr = XPathExpression.Compile(xPathprefix + "Message");
                            Messageexpr.SetContext(Messagecontext);
                            XPathNavigator messagenode = MessageNavigator.SelectSingleNode(Messageexpr);

                            XmlDataDocument myMessageDoc = null;
                            if (messagenode != null)
                            {
                                myMessageDoc = new XmlDataDocument();
                                myMessageDoc.XmlResolver = null; // Flag for xml injection vulnerability.
                                myMessageDoc.LoadXml(messagenode.OuterXml);
                            }

                            DLCUtilLogger.Instance.Info(_logPrefix + "InvokeImportExportMethod():: Invoking job failed Details: \r\n" +
                                "MessageID: " + statusCode);

                            if (myMessageDoc != null)
                            {
                                DLCUtilLogger.Instance.Info(_logPrefix + "InvokeImportExportMethod():: Message: " + myMessageDoc.InnerText);
                            }
                        }
                    }
                }
                else
                {
                    // invoke gave no reply. The existing _exeStatusMesg is logged first, and then
                    // the failure text is appended to it directly, with no separator.
                    DLCUtilLogger.Instance.Error(_logPrefix + "InvokeImportExportMethod()::" + _exeStatusMesg);
                    _exeStatusMesg = _exeStatusMesg + "Executing method " + methodName + " failed";
                }
            }
            catch (Exception ex)
            {
                // An exception replaces the status message, and the method still returns normally.
                _exeStatusMesg = ex.Message;
                DLCUtilLogger.Instance.Error(_logPrefix + "InvokeImportExportMethod()::" + _exeStatusMesg, ex);
            }

            return job;
        }
    }
}
