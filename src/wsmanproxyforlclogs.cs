/*
 * Exports the Lifecycle Controller log through the DCIM_LCService export method and waits for the
 * resulting job. Both exportLCLogs overloads locate the service instance, format the method input
 * from a parameter dictionary and pass it to InvokeExportLCLogMethod, which reads ReturnValue from
 * the reply. A 4096 reply goes to CheckJobStatus, which extracts the job reference, turns it into
 * a URI and polls the job with blocking sleeps. The methods return status text instead of
 * throwing. An empty string is the success result, and non-empty text is either a localized
 * resource message or text supplied by the device.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using DLC.ConfigUtility.Common;
using DLC.ConfigUtility.Types;
using WSManAutomation;
using Utilities;
using System.Xml.Xsl; // Support for XSL Transformations

namespace wsmanutilities
{
    public class WSManProxyForLCLogs : WSManProxyBase
    {
        public const string ERR_MSG_LC_ANOTHER_INSTANCE_RUNNING = "An instance of LCExport is already running";

        /// <summary>
        /// ReturnValue text meaning that the export method started a job.
        /// </summary>
        const string JOB_CREATED_STATUS = "4096";
        /// <summary>
        /// JobStatus values that end the polling loop in CheckJobStatus early.
        /// </summary>
        const string JOB_STATUS_COMPLETED = "Completed";
        const string JOB_STATUS_FAILED = "Failed";

        public WSManProxyForLCLogs(string ipAddr, AuthInfo authInfo)
            : base(ipAddr, authInfo)
        {
        }

        public WSManProxyForLCLogs(string ipAddr, AuthInfo authInfo, string logPrefix)
            : base(ipAddr, authInfo, logPrefix)
        {
        }

        /// <summary>
        /// Builds on an existing session object instead of an address and credentials.
        /// </summary>
        public WSManProxyForLCLogs(IWSManSession session) : base(session)
        {
        }

        /// <summary>
        /// Exports the Lifecycle log using the HTTP POST share type (2).
        /// The share parameters are passed through to the ExportLCLog method as given.
        /// </summary>
        /// <param name="IpAddress"></param>
        /// <param name="UserName"></param>
        /// <param name="Password"></param>
        /// <param name="ShareName"></param>
        /// <param name="fileName"></param>
        /// <param name="Workgroup"></param>
        public string exportLCLogs(string IpAddress, string UserName, string Password, string ShareName, string fileName, string Workgroup)
        {
            string resultStr = string.Empty;

            string resourceUri = WSMANConsts.baseuri + "root/dcim/DCIM_LCService";
            string serviceInstanceUri = string.Empty;
            string methodName = WSMethods.exportLCLogMethod;
            bool bResult = false;
            string sShareType = "2"; // 2 is for HTTP post for LC Log, hence hardcoded.
            string serviceEpr;
            try
            {
                // The call must both return true and leave its error text empty. Otherwise the
                // caller gets the generic connection-failure text, and any specific text from this
                // lookup is replaced.
                bResult = GetServiceInstanceInfo(resourceUri, out serviceInstanceUri, out serviceEpr, out resultStr);
                if (bResult && String.IsNullOrEmpty(resultStr))
                {
                    Dictionary<string, string> inputParameters = new Dictionary<string, string>();
                    inputParameters.Add(WSMANConsts.IPAddress, IpAddress);
                    inputParameters.Add(WSMANConsts.Username, UserName);
                    // Password and Workgroup are XML-escaped (for example, & becomes &amp;) before
                    // going into the XML method input. The other values are passed as given.
                    inputParameters.Add(WSMANConsts.Password, System.Security.SecurityElement.Escape(Password));
                    inputParameters.Add(WSMANConsts.ShareName, ShareName);
                    inputParameters.Add(WSMANConsts.ShareType, sShareType);
                    inputParameters.Add(WSMANConsts.FileName, fileName);
                    inputParameters.Add(WSMANConsts.Workgroup, System.Security.SecurityElement.Escape(Workgroup));
                    // serviceInstanceUri goes into the formatted input body. serviceEpr is the
                    // target the method is invoked on.
                    string formattedInputParameters = FormatInputParameters(methodName, serviceInstanceUri, inputParameters);
                    resultStr = InvokeExportLCLogMethod(methodName, serviceEpr, formattedInputParameters);
                }
                else
                {
                    resultStr = Properties.Resource1.sWSManUnableToConect;
                    DLCUtilLogger.Instance.Debug(_logPrefix + "WSManProxyForLCLogs::exportLCLogs():" + resultStr);
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the lookup, formatting or invocation, becomes the
                // generic export error text.
                DLCUtilLogger.Instance.Error(_logPrefix + "WSManProxyForLCLogs::exportLCLogs():Exception in the method", ex);
                
                resultStr = Properties.Resource1.sExportLCLogsUnknownException;
            }

            return resultStr;
        }

        /// <summary>
        /// Exports the Lifecycle log with the given input parameters of the ExportLCLog method.
        /// </summary>
        /// <param name="parameters"></param>
        public string exportLCLogs(Dictionary<string, string> parameters)
        {
            string resultStr = string.Empty;

            string resourceUri = WSMANConsts.baseuri + "root/dcim/DCIM_LCService";
            string serviceInstanceUri = string.Empty;
            string methodName = WSMethods.exportLCLogMethod;
            bool bResult = false;
            string serviceEpr;
            try
            {
                bResult = GetServiceInstanceInfo(resourceUri, out serviceInstanceUri, out serviceEpr, out resultStr);
                if (bResult && String.IsNullOrEmpty(resultStr))
                {
                    string formattedInputParameters = FormatInputParameters(methodName, serviceInstanceUri, parameters);
                    resultStr = InvokeExportLCLogMethod(methodName, serviceEpr, formattedInputParameters);
                }
                else
                {
                    // A failed service lookup yields the generic connection-failure text.
                    resultStr = Properties.Resource1.sWSManUnableToConect;
                    DLCUtilLogger.Instance.Debug(_logPrefix + "WSManProxyForLCLogs::exportLCLogs():" + resultStr);
                }
            }
            catch (Exception ex)
            {
                DLCUtilLogger.Instance.Error(_logPrefix + "WSManProxyForLCLogs::exportLCLogs():Exception in the method", ex);
                
                resultStr = Properties.Resource1.sExportLCLogsUnknownException;
            }

            return resultStr;
        }

        /// <summary>
        /// Invokes the method and turns the reply into a status string. The result is empty on job
        /// completion or on ReturnValue "0" with no Message. Otherwise it is the job or reply
        /// message, or a resource error text.
        /// </summary>
        public string InvokeExportLCLogMethod(string methodName, string instanceUri, string formattedInputParameters)
        {
            XmlDocument outputDocument;
            string xPathprefix, nameSpace;

            string strStatus = string.Empty;
            try
            {
                outputDocument = invoke(objSession, instanceUri, methodName, formattedInputParameters);
                if (outputDocument == null)
                {
                    // No reply from invoke gives the generic invocation error.
                    strStatus = Properties.Resource1.sMethodInvokErr;
                }
                else
                {

                    nameSpace = getDefinedNamespace(outputDocument.FirstChild);
                    
                    if (!String.IsNullOrEmpty(nameSpace))
                    {
                        // The prefix declared on the reply's first child builds the search prefix.
                        // For example, "n1" gives "//n1:ReturnValue". With no prefix, the default
                        // prefix constant is used.
                        xPathprefix = "//" + nameSpace + ":";
                    }
                    else
                    {                        
                        xPathprefix = WSMANConsts.defaultPrefix;
                    }

                    XPathNavigator tempNavigator = outputDocument.CreateNavigator();
                    XsltArgumentList arguments = new XsltArgumentList();
                    arguments.AddParam("charToCount", String.Empty, outputDocument.ToString());
                    CustomContext context = new CustomContext(new NameTable(), arguments);
                    context.AddNamespace(nameSpace, outputDocument.FirstChild.GetNamespaceOfPrefix(nameSpace));

                    XPathExpression expr = XPathExpression.Compile(xPathprefix + "ReturnValue");
                    expr.SetContext(context);
                    XPathNavigator MessageNode = tempNavigator.SelectSingleNode(expr);

                    string returnValue = String.Empty;
                    if (MessageNode != null)
                    {
                        // The node's OuterXml is reparsed so that InnerText gives only its text.
                        // For example, <n1:ReturnValue>4096</n1:ReturnValue> yields "4096".
                        XmlDataDocument myDoc = new XmlDataDocument();
                        myDoc.XmlResolver = null; // Flag for xml injection vulnerability.
                        myDoc.LoadXml(MessageNode.OuterXml);
                        returnValue = myDoc.InnerText;
                    }

                    if (String.Compare(returnValue, JOB_CREATED_STATUS) == 0)
                    {
                        // CheckJobStatus returns an empty string when the job completes, so its
                        // result is passed straight through as this method's status.
                        strStatus = CheckJobStatus(outputDocument);
                        if (String.IsNullOrEmpty(strStatus))
                        {
                            DLCUtilLogger.Instance.Debug(_logPrefix + "WSManProxyForLCLogs::InvokeExportLCLogMethod():Job status is SUCCESS");
                        }
                        else
                        {
                            DLCUtilLogger.Instance.Debug(_logPrefix + methodName + "WSManProxyForLCLogs::InvokeExportLCLogMethod()::Job status is FAILURE.");
                        }
                    }
                    else
                    {
                        // The navigator from the ReturnValue lookup is reused, but with a fresh
                        // context carrying the same prefix mapping.
                        XsltArgumentList messageArguments = new XsltArgumentList();
                        messageArguments.AddParam("charToCount", String.Empty, outputDocument.ToString());
                        CustomContext messageContext = new CustomContext(new NameTable(), messageArguments);
                        messageContext.AddNamespace(nameSpace, outputDocument.FirstChild.GetNamespaceOfPrefix(nameSpace));

                        XPathExpression messageExpression = XPathExpression.Compile(xPathprefix + "Message");
                        messageExpression.SetContext(messageContext);
                        XPathNavigator messageNode = tempNavigator.SelectSingleNode(messageExpression);

                        XmlDataDocument myMsgDoc = null;
                        if (messageNode != null)
                        {
                            myMsgDoc = new XmlDataDocument();
                            myMsgDoc.XmlResolver = null; // Flag for xml injection vulnerability.
                            myMsgDoc.LoadXml(messageNode.OuterXml);
                        }

                        if (myMsgDoc != null)
                        {
                            // If the reply has a Message, it becomes the status whatever
                            // ReturnValue was, even "0".
                            strStatus = myMsgDoc.InnerText;
                            DLCUtilLogger.Instance.Debug(_logPrefix + "WSManProxyForLCLogs::InvokeExportLCLogMethod()::" + strStatus);
                        }
                        else if (String.Compare(returnValue, "0") != 0)
                        {
                            strStatus = Properties.Resource1.sMethodInvokErr;
                        }
                    }
                }
            }
            catch(Exception exp)
            {
                DLCUtilLogger.Instance.Error(_logPrefix + "WSManProxyForLCLogs::InvokeExportLCLogMethod():Exception while invoking", exp);

                // An exception marks the shared status as failed, and its message is both stored
                // and returned.
                _exeStatus = false;
                _exeStatusMesg = exp.Message;
                strStatus = _exeStatusMesg;
            }
            return strStatus;
        }

        /// <summary>
        /// Finds the Job reference in a method reply, converts it to an instance URI and polls that
        /// job. It returns an empty string on completion, the job's message on failure or timeout,
        /// and the unable-to-query text when no job could be read.
        /// </summary>
        public string CheckJobStatus(XmlDocument requestDocument)
        {
            DCIM_LifecycleJob job = null;

            // This prefix is computed from requestDocument and is used for the Job lookup in both
            // branches below.
            string sXpathPrefix = WSManProxyBase.GetXpathPrefix(requestDocument);

            string jobInstanceUri = null;
            // On a simulated setup, a fixed export reply is parsed in place of requestDocument,
            // and the job reference is read from that reply.
            if (WSMANConsts.IsSimulatedSetup)
            {
                XmlDocument tempDoc = new XmlDocument();
                tempDoc.XmlResolver = null; // Flag for xml injection vulnerability.
                string xmlString = @"<p:ExportLCLog_OUTPUT xmlns:p=""" + WSMANConsts.baseuri + @"root/dcim/DCIM_LCService"" xmlns:wsa=""http://schemas.xmlsoap.org/ws/2004/08/addressing"" xmlns:wsman=""http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd"" xmlns=""http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd"" xml:lang=""""><p:Job><wsa:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:Address><wsa:ReferenceParameters><wsman:ResourceURI>" + WSMANConsts.baseuri + @"root/dcim/DCIM_LifecycleJob</wsman:ResourceURI><wsman:SelectorSet><wsman:Selector Name=""InstanceID"">JID_001306403390</wsman:Selector><wsman:Selector Name=""__cimnamespace"">root/dcim</wsman:Selector></wsman:SelectorSet></wsa:ReferenceParameters></p:Job><p:ReturnValue>4096</p:ReturnValue></p:ExportLCLog_OUTPUT>";
                tempDoc.LoadXml(xmlString);
                string tempNameSpace = getDefinedNamespace(tempDoc.FirstChild);
                XPathNavigator tempNavigator = tempDoc.CreateNavigator();
                XsltArgumentList arguments = new XsltArgumentList();
                arguments.AddParam("charToCount", String.Empty, tempDoc.ToString());
                CustomContext context = new CustomContext(new NameTable(), arguments);

                context.AddNamespace(tempNameSpace, tempDoc.FirstChild.GetNamespaceOfPrefix(tempNameSpace));

                XPathExpression expr = XPathExpression.Compile(sXpathPrefix + "Job");
                expr.SetContext(context);
                XPathNavigator jobNode = tempNavigator.SelectSingleNode(expr);

                XmlDataDocument myDoc = null;
                if (jobNode != null)
                {
                    myDoc = new XmlDataDocument();
                    myDoc.XmlResolver = null; // Flag for xml injection vulnerability.
                    myDoc.LoadXml(jobNode.OuterXml);
                }

                if (myDoc != null)
                {
                    // The Job element's reference is converted into the URI passed to
                    // objSession.Get below. If no Job element was found, jobInstanceUri stays
                    // null.
                    jobInstanceUri = convertSelectorsToURI(myDoc.DocumentElement);
                }
            }
            else
            {
                string nameSpace = getDefinedNamespace(requestDocument.FirstChild);
                XPathNavigator tempNavigator = requestDocument.CreateNavigator();
                XsltArgumentList arguments = new XsltArgumentList();
                arguments.AddParam("charToCount", String.Empty, requestDocument.ToString());
                CustomContext context = new CustomContext(new NameTable(), arguments);
                context.AddNamespace(nameSpace, requestDocument.FirstChild.GetNamespaceOfPrefix(nameSpace));

                // On a real setup, the Job element is looked up in the reply that was passed in.
                XPathExpression expr = XPathExpression.Compile(sXpathPrefix + "Job");
                expr.SetContext(context);
                XPathNavigator jobNode = tempNavigator.SelectSingleNode(expr);

                XmlDataDocument myDoc = null;
                if (jobNode != null)
                {
                    myDoc = new XmlDataDocument();
                    myDoc.XmlResolver = null; // Flag for xml injection vulnerability.
                    myDoc.LoadXml(jobNode.OuterXml);
                }

                if (myDoc != null)
                {
                    jobInstanceUri = convertSelectorsToURI(myDoc.DocumentElement);
                }
            }
            DLCUtilLogger.Instance.Debug(_logPrefix + "WSManProxyForLCLogs::CheckJobStatus() - jobInstanceUri=" + jobInstanceUri);

            int loop = 0;
            // The default result is the unable-to-query text, which is kept if no poll reads a
            // usable job.
            string err_msg = Properties.Resource1.sWSManUnableToQuery;
            // Poll the job at most five times, waiting 10 seconds before each attempt.
            for (loop = 0; loop < 5; loop++)
            {
                Thread.Sleep(10000); //Sleep for 10 secs
                // Each attempt fetches the job instance XML afresh.
                string instanceXmlStr = objSession.Get(jobInstanceUri, 0);
                if (WSMANConsts.IsSimulatedSetup)
                {
                    // On a simulated setup, the job's namespace is rewritten and the xsi:type
                    // attribute is removed before deserialization.
                    instanceXmlStr = instanceXmlStr.Replace("http://schemas.microsoft.com/wbem/wsman/1/wmi/root/dcim/DCIM_LifecycleJob", "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob");
                    instanceXmlStr = instanceXmlStr.Replace("xsi:type=\"p:DCIM_LifecycleJob_Type\"", "");
                }
                DLCUtilLogger.Instance.Debug(_logPrefix + "WSManProxyForLCLogs::CheckJobStatus() - instanceXmlStr" + loop + "=" + instanceXmlStr);
                 if (!string.IsNullOrEmpty(instanceXmlStr))
                {
                    StringReader reader = new StringReader(instanceXmlStr);
                    try
                    {
                        // If deserialization fails, the failure is only logged. job is not reset,
                        // so it keeps the value from the previous attempt, if any.
                        job = Deserialze<DCIM_LifecycleJob>(reader);
                    }
                    catch (Exception serilaizationException)
                    {
                        DLCUtilLogger.Instance.Debug(_logPrefix + "WSManProxyForLCLogs::CheckJobStatus() - Deserilaztion failed." + serilaizationException.ToString());
                    }
                }
                else
                {
                    DLCUtilLogger.Instance.Debug(_logPrefix + "WSManProxyForLCLogs::CheckJobStatus() - Unable to get instance of ConcreteJob");
                }
                // A job with an empty Message resets the result to the unable-to-query text and
                // keeps polling. Completed gives an empty result and stops, and Failed returns the
                // job's Message and stops. Any other status keeps its Message and polls again. For
                // example, five polls that all report a running job end after about 50 seconds and
                // return its last message.
                if (job != null)
                {
                    if (string.IsNullOrEmpty(job.Message))
                    {
                        err_msg = Properties.Resource1.sWSManUnableToQuery;
                    }
                    else if (job.JobStatus.CompareTo(JOB_STATUS_COMPLETED) == 0)
                    {
                        err_msg = string.Empty;
                        break;
                    }
                    else if (job.JobStatus.CompareTo(JOB_STATUS_FAILED) == 0)
                    {
                        err_msg = job.Message;
                        break;
                    }
                    else
                    {
                        err_msg = job.Message;
                    }
                }


            }
            // If no attempt produced a job, the unable-to-query text is returned.
            if (job == null)
            {
                err_msg = Properties.Resource1.sWSManUnableToQuery;
            }
            return err_msg;
        }

    }
}
