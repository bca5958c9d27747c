/*
 * Wraps a WS-Management automation session to a remote management endpoint and supplies the
 * operations derived proxies build on: enumerating class instances, invoking methods, formatting
 * method input XML, reading return values, and creating, scheduling, polling or deleting jobs. A
 * constructor either opens an HTTPS session with username and password credentials or adopts a
 * given session, and records failure in initStatus and initFailureReason instead of throwing. Most
 * operations resolve a service instance by enumerating its class and converting the first endpoint
 * reference to a selector URI, then format input, invoke, test ReturnValue and, when a job was
 * created, fetch and deserialize it. Outcomes flow back through return values, out parameters and
 * the shared _exeStatus and _exeStatusMesg fields.
 */
namespace wsmanutilities
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Text;
    using WSManAutomation;
    using System.Xml.Schema;
    using System.Xml;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using Utilities;
    using System.IO;
    using System.Xml.Serialization;
    using DLC.ConfigUtility.Common;
    using DLC.ConfigUtility.Types;

    using System.Threading;

    /// <summary>
    /// Class for wsman base proxy
    /// </summary>
    public abstract class WSManProxyBase
    {
        #region Properties

        /// <summary>
        /// Gets the status
        /// </summary>
        public bool Status
        {
            // Reflects _exeStatus, which Enumerate, CheckJobStatus, the InvokeMethod overloads,
            // InvokeMethodRaid and several exception handlers write; not every method resets it at
            // the start, so it reflects whichever call last wrote it and should be read right
            // after the call of interest.
            get { return _exeStatus; }
        }

        /// <summary>
        /// Gets status message
        /// </summary>
        public string StatusMessage
        {
            // Reflects _exeStatusMesg. invoke appends to it with += while Enumerate, the RAID
            // methods and exception handlers replace it outright, so after a series of invokes it
            // can hold several concatenated messages until some other method overwrites it.
            get { return _exeStatusMesg; }
        }

        /// <summary>
        /// The property name IsRegisterNameExists reads from each registered-profile instance when
        /// looking for an exact match.
        /// </summary>
        const string REGISTER_NAME = "RegisteredName";

        #region Common WSMAN Objects used by the application

        /// <summary>
        /// Represents the WS Manager object instance
        /// </summary>
        protected WSMan objWsman;

        /// <summary>
        /// Represents the status of wsman object initialization
        /// </summary>
        public bool initStatus=false;

        /// <summary>
        /// Gets failure reason if the class init fails
        /// </summary>
        public string initFailureReason;

        /// <summary>
        /// Indicates the status of the wsman operation
        /// </summary>
        protected bool _exeStatus = false;

        /// <summary>
        /// Gets the status message for the wsman operation
        /// </summary>
        protected string _exeStatusMesg = string.Empty;

        /// <summary>
        /// Represents a WSman session instance
        /// </summary>
        protected IWSManSession objSession;

        /// <summary>
        /// Represents an enumeration response object
        /// </summary>
        protected IWSManEnumerator objEnumResponse;

        /// <summary>
        /// Instance URI of the OSD Service
        /// </summary>
        protected string osdInstanceURI = string.Empty;

        #endregion

        #region Common

        /// <summary>
        /// Indicates whether admin access needs to be enabled 
        /// </summary>
        // ReSharper disable InconsistentNaming
        public bool NeedsToDisableAdmin = false;
        // ReSharper restore InconsistentNaming
        private LifecycleControllerVersion _LifecycleControllerVersion;

        /// <summary>
        /// Represents the Lifecylce Controller Version 1.5.0
        /// </summary>
        public static Version lcVersion15 = new Version("1.5.0.0");

        /// <summary>
        /// Represents the Lifecylce Controller Version 1.5.1
        /// </summary>
        // ReSharper disable InconsistentNaming
        public static Version LC_VER_151 = new Version("1.5.1.0");
        // ReSharper restore InconsistentNaming

        /// <summary>
        /// iDRAC Monolithic server version for LC 1.5
        /// </summary>
        public static Version iDracMonolithicVersionForLC15 = new Version("1.70");

        /// <summary>
        /// iDRAC modular server version for LC 1.5
        /// </summary>
        public static Version iDracModularVersionForLC15 = new Version("3.20");

        /// <summary>
        /// iDRAC Monolithic server version for LC 1.5.1
        /// </summary>
        public static Version iDracMonolithicVersionForLC151 = new Version("1.80");

        /// <summary>
        /// iDRAC modular server version for LC 1.5.1
        /// </summary>
        public static Version iDracModularVersionForLC151 = new Version("3.30");

        /// <summary>
        /// Indicates the Lifecycle Controller version that has support for 64 bit dup 
        /// </summary>
        public static Version LC_VER_64BIT_DUP_SUPPORTED = new Version("1.51.51");

        /// <summary>
        /// iDRAC Monolithic server version that has support for 64 bit dup
        /// </summary>
        public static Version iDRAC_MONOLITHIC_VER_64BIT_DUP_SUPPORTED = new Version("1.51.51");

        /// <summary>
        /// Gets the error that the lc version should be 1.5.1
        /// </summary>
        public static string LCVersionIsLessThan151ErrMsg
        {
            get
            {
                // The message text comes from the assembly's resource table, so its wording is
                // changed there and not in this class.
                return Properties.Resource1.sLCVersionIsLessThan151;
            }
        }

        /// <summary>
        /// Gets or sets LC version
        /// </summary>
        // ReSharper disable InconsistentNaming
        public LifecycleControllerVersion LCVersion
        // ReSharper restore InconsistentNaming
        {
            get
            {
                return _LifecycleControllerVersion;
            }
            set
            {
                // Only stored here; within this class nothing reads the value back except this
                // getter.
                _LifecycleControllerVersion = value;
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Represents the logger to be used
        /// </summary>
        protected string _logPrefix = string.Empty;

        /// <summary>
        /// Initializes a new instance of the WSManProxyBase class.
        /// </summary>
        /// <param name="ipAddr">IP Address of the machine to connect to</param>
        /// <param name="authInfo">The authentication info for the server</param>
        public WSManProxyBase(string ipAddr, AuthInfo authInfo)
        {
            // The target address doubles as the log prefix until the three-argument constructor
            // replaces it.
            _logPrefix = ipAddr;
            // The automation object has to exist before InitializeWSManOptionsAndSession runs,
            // because that method records a failure and returns early when objWsman is null.
            objWsman = new WSMan();
            // Connection problems do not throw out of the constructor; callers check initStatus
            // and initFailureReason afterward. The SkipCAcheck and SkipCNcheck values from
            // authInfo relax certificate checking for the HTTPS endpoint.
            InitializeWSManOptionsAndSession(ipAddr, authInfo.UserName, authInfo.Pwd,authInfo.SkipCAcheck,authInfo.SkipCNcheck);
        }

        /// <summary>
        /// Initializes a new instance of the WSManProxyBase class.
        /// </summary>
        /// <param name="session"> Session object that contains the details</param>
        public WSManProxyBase(IWSManSession session)
        {
            // A fresh automation object is still needed because the enumeration flag helpers used
            // by Enumerate and the lookup methods are called on objWsman, not on the session.
            objWsman = new WSMan();
            // A null session is recorded rather than thrown; initStatus is set false below, so
            // callers can detect it before an operation dereferences objSession.
            if (session == null)
            {
                this.initFailureReason = "Null session passed into contructor";
            }

            this.objSession = session;
            this.initStatus = session != null;
        }

        /// <summary>
        /// Initializes a new instance of the WSManProxyBase class.
        /// </summary>
        /// <param name="ipAddr">IP Address of the machine to connect to</param>
        /// <param name="authInfo">The authentication info for the server</param>
        /// <param name="logPrerix">The prefix to be used in the logger</param>
        public WSManProxyBase(string ipAddr, AuthInfo authInfo, string logPrerix)
            : this(ipAddr, authInfo)
        {
            // Runs after the chained constructor has already connected, so this overload differs
            // only in the log prefix used by later messages.
            _logPrefix = logPrerix;
        }

        /// <summary>
        /// Establishes the connection to the remote machine and initializes the object
        /// </summary>
        /// <param name="strTarget">IP Address of the machine to connect to</param>
        /// <param name="strUserName">CSIOR / iDRAC User name to be used for connecting to the remote machine</param>
        /// <param name="strPassword">CSIOR / iDRAC Passwd to be used for connecting to the remote machine</param>
        /// <param name="skipCAcheck">flag to skip the CA check</param>
        /// <param name="skipCNcheck">flag to skip the CN check</param>

        protected void InitializeWSManOptionsAndSession(string strTarget, string strUserName, System.Security.SecureString strPassword, bool skipCAcheck, bool skipCNcheck)
        {
            // Every field this method sets is reset first, so a repeated call starts clean;
            // initStatus begins true and each failure below flips it to false and appends its own
            // reason to initFailureReason.
            osdInstanceURI = string.Empty;

            initStatus = true;
            initFailureReason = string.Empty;
            this.objSession = null;

            // Guards the case where the automation object could not be created; nothing below can
            // work without it.
            if (this.objWsman == null)
            {
                initStatus = false;
                initFailureReason += "Failed to create WSMAN Automation object";
                return;
            }
            // An empty target or user name, or a null password, stops before any network work. An
            // empty SecureString is not null, so it passes this check.
            if (string.IsNullOrEmpty(strTarget) || string.IsNullOrEmpty(strUserName) || (strPassword == null))
            {
                initStatus = false;
                initFailureReason += "IP / UserName / Passwd is NULL or empty";
                return;
            }
            try
            {
                // The options object carries the credentials; the password is converted to a plain
                // string here because the options take a string rather than a SecureString.
                IWSManConnectionOptions options = (IWSManConnectionOptions)objWsman.CreateConnectionOptions();

                options.UserName = strUserName;
                options.Password = new string(SecureStringHelper.ConvertToUnsecureString(strPassword));

                // Flags are bit values packed into one int: username/password credentials and
                // UTF-8 are always present, then the optional certificate relaxations, then one
                // authentication scheme chosen below.
                int iFlags = objWsman.SessionFlagCredUsernamePassword() + objWsman.SessionFlagUTF8();
                if (skipCAcheck)
                {
                    iFlags = iFlags | (objWsman.SessionFlagSkipCACheck());
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::InitializeWSManOptionsAndSession():iFlags = iFlags | objWsman.SessionFlagSkipCACheck();");
                }
                if (skipCNcheck)
                {
                    iFlags = iFlags | (objWsman.SessionFlagSkipCNCheck());
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::InitializeWSManOptionsAndSession():iFlags = iFlags | objWsman.SessionFlagSkipCNCheck();");
                }

                // The simulated setup uses negotiate authentication plus an additional flag bit,
                // while real targets use basic authentication; the branches are exclusive, so
                // exactly one scheme flag is set.
                if (WSMANConsts.IsSimulatedSetup)
                {
                    iFlags = iFlags | this.objWsman.SessionFlagUseNegotiate();
                    iFlags = iFlags | 33554432;
                }
                else
                {
                    iFlags = iFlags | this.objWsman.SessionFlagUseBasic();
                }
                
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::InitializeWSManOptionsAndSession():Before objWsman.CreateSession");

                this.objSession = (IWSManSession)this.objWsman.CreateSession(string.Format("https://{0}/wsman", strTarget), iFlags, options);

                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::InitializeWSManOptionsAndSession():after objWsman.CreateSession. target:" + strTarget);
            }
            catch (Exception ex)
            {
                // The exception text is appended, and the null check after the try then appends
                // its own reason as well, so a failed CreateSession yields the exception message
                // immediately followed by "WSMan session object is NULL".
                this.initStatus = false;
                this.initFailureReason += ex.Message;
            }

            // Covers both a CreateSession that returned null without throwing and the path through
            // the catch, where objSession was never assigned.
            if (this.objSession == null)
            {
                initStatus = false;
                initFailureReason += "WSMan session object is NULL";
            }
        }

        /// <summary>
        /// Connects to the RAC and gets the maxenvelope size
        /// </summary>
        /// <returns>returns the max env size</returns>
        public static int GetMaxEnvSize()
        {
            // Convenience form that discards the raw configuration text; it still returns -1 when
            // the value cannot be read.
            string output = string.Empty;
            return GetMaxEnvSize(out output);
        }

        /// <summary>
        /// Connects to the RAC and gets the maxenvelope size and outputs the xml received from RAC at top of the parse
        /// </summary>
        /// <param name="output"> this gives the xml received from the RAC before parsing</param>
        /// <returns>returns the max env size</returns>
        public static int GetMaxEnvSize(out string output)
        {
            // -1 is the failure value; it survives any exception or a missing element because it
            // is replaced only after a successful parse.
            int maxEnvSize = -1;
            output = string.Empty;
            try
            {
                WSMan objWsmanAuto = new WSMan();

                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxyBase::GetMaxEnvSize():Before objWsman.CreateSession");

                // An empty connection string with no flags or options opens a session to the local
                // machine, so this reads the local WinRM configuration, not that of any remote
                // server this class connects to.
                IWSManSession m_objWSManSessionObj = (IWSManSession)objWsmanAuto.CreateSession("", 0, null);

                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxyBase::GetMaxEnvSize():after objWsman.CreateSession.");

                // Fetches the whole configuration resource as XML text; the element of interest is
                // extracted from it below.
                string strReulst = m_objWSManSessionObj.Get(WSMANConsts.winRMConfigNamespace, 0);

                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "GetMaxEnvSize:: winrm/config OutPut" + strReulst);

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.LoadXml(strReulst);

                // The XPath prefix is taken from the response's own element prefix, so a response
                // using prefix p is searched with //p:MaxEnvelopeSizekb.
                string xpathPrefix = GetXpathPrefix(xDoc);

                string szAgentMaxEnvSizekb = string.Empty;

                XPathNavigator navi = xDoc.CreateNavigator();

                XsltArgumentList argsList = new XsltArgumentList();
                argsList.AddParam("charToCount", string.Empty, xDoc.ToString());

                CustomContext ctx = new CustomContext(new NameTable(), argsList);

                string pre = getDefinedNamespace(xDoc.FirstChild);
                // The context maps that prefix to its declared namespace; without the mapping the
                // compiled expression cannot resolve the prefix when evaluated.
                ctx.AddNamespace(pre, xDoc.FirstChild.GetNamespaceOfPrefix(pre));

                // any invoke method
                XPathExpression expression = XPathExpression.Compile(xpathPrefix + "MaxEnvelopeSizekb");
                expression.SetContext(ctx);

                // Only the first match in document order is used.
                XPathNavigator naviSelected = navi.SelectSingleNode(expression);

                if (naviSelected != null)
                {
                    XmlDataDocument xmlDoc = new XmlDataDocument();
                    xmlDoc.XmlResolver = null;
                    // Reparsing the selected element alone lets InnerText return just its text;
                    // for a MaxEnvelopeSizekb element containing 500 the text is "500" and the
                    // method returns 500.
                    xmlDoc.LoadXml(naviSelected.OuterXml);

                    szAgentMaxEnvSizekb = xmlDoc.InnerText;

                    // int.Parse throws on non-numeric or empty text; the catch logs it and the
                    // method returns -1 with output still empty.
                    maxEnvSize = int.Parse(szAgentMaxEnvSizekb);

                    // output is set only after a successful parse, so SetMaxEnvSize treats empty
                    // output as failure to read the configuration.
                    output = strReulst;
                }
            }
            catch (Exception exc)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxyBase::GetMaxEnvSize(): Exception ::" + exc.Message);
            }
            
            return maxEnvSize;
        }

        /// <summary>
        /// connects to the remote machine and sets the max env size
        /// </summary>
        /// <param name="maxEnvSize">max env value in int that needs to be set</param>
        /// <returns>returns true if successful</returns>
        public static bool SetMaxEnvSize(int maxEnvSize)
        {
            // Remains false unless the edited configuration value equals the requested size after
            // the Put completes without throwing.
            bool result = false;

            try
            {
                WSMan objWsmanAuto = new WSMan();

                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxyBase::SetMaxEnvSize():Before objWsman.CreateSession");

                // A separate local session is opened for the Put; GetMaxEnvSize opens its own
                // session for the read.
                IWSManSession m_objWSManSessionObj = (IWSManSession)objWsmanAuto.CreateSession("", 0, null);

                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxyBase::SetMaxEnvSize():after objWsman.CreateSession.");

                string output;

                // The current configuration is read first because Put sends back the whole
                // resource, so every other setting must be present in the document being written.
                GetMaxEnvSize(out output);

                // Empty output means the read or the parse in GetMaxEnvSize failed; nothing is
                // written in that case.
                if (string.IsNullOrEmpty(output))
                {
                    DLCUtilLogger.Instance.WriteServerError(string.Empty, "WSManProxyBase::SetMaxEnvSize():GetMaxEnvSize output is empty");
                }
                else
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.XmlResolver = null;
                    xDoc.LoadXml(output);

                    string xpathPrefix = GetXpathPrefix(xDoc);

                    XPathNavigator navi = xDoc.CreateNavigator();

                    XsltArgumentList argsList = new XsltArgumentList();
                    argsList.AddParam("charToCount", string.Empty, xDoc.ToString());

                    CustomContext ctx = new CustomContext(new NameTable(), argsList);

                    string pre = getDefinedNamespace(xDoc.FirstChild);
                    ctx.AddNamespace(pre, xDoc.FirstChild.GetNamespaceOfPrefix(pre));

                    // any invoke method
                    XPathExpression expression = XPathExpression.Compile(xpathPrefix + "MaxEnvelopeSizekb");
                    expression.SetContext(ctx);

                    XPathNavigator naviSelected = navi.SelectSingleNode(expression);
                    // The new value is written into the in-memory document; if the element is
                    // absent the unchanged document is still sent by the Put below.
                    if (naviSelected != null)
                        naviSelected.SetValue(maxEnvSize.ToString());

                    // Put sends the full modified configuration back to the same resource; its
                    // response text is only logged.
                    string strReulst = m_objWSManSessionObj.Put(WSMANConsts.winRMConfigNamespace, xDoc.InnerXml, 0);

                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "SetMaxEnvSize::winrm/config output=" + strReulst);

                    // Confirmation reads the node edited in xDoc, not the Put response; the Put
                    // having returned without throwing is what the remaining check depends on.
                    if (naviSelected != null)
                    {
                        XmlDataDocument xmlDoc = new XmlDataDocument();
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(naviSelected.OuterXml);

                        int agentMaxEnvSizekb = int.Parse(xmlDoc.InnerText);

                        if (agentMaxEnvSizekb == maxEnvSize)
                        {
                            result = true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure, including a parse error or a rejected Put, reports false; the
                // exception message goes to the error log.
                result = false;

                DLCUtilLogger.Instance.WriteServerError(string.Empty, "WSManProxyBase::SetMaxEnvSize(): Exception::" + exc.Message);
            }

            return result;
        }

        /// <summary>
        /// Invokes a specified method on the specified WSMAN Session.
        /// </summary>
        /// <param name="oSession">Session on which to invoke the method</param>
        /// <param name="sTargetObjectURI">Object on which to invoke the method</param>
        /// <param name="sMethodName">the method name</param>
        /// <param name="sInputParameters">The input parameters</param>
        /// <returns>the xml document</returns>
        protected XmlDocument invoke(IWSManSession oSession, string sTargetObjectURI, string sMethodName, string sInputParameters)
        {
            // Returns the parsed response, or null when the response is empty or anything throws.
            // Status text is appended with +=, so messages from successive calls accumulate in
            // _exeStatusMesg.
            string sResult = string.Empty;
            XmlDocument oDocument = new XmlDocument();
            oDocument.XmlResolver = null;
            try
            {
                // The arguments are action name, resource URI, input XML and flags;
                // sTargetObjectURI must already carry its selectors, as produced by
                // convertSelectorsToURI.
                sResult = oSession.Invoke(sMethodName, sTargetObjectURI, sInputParameters, 0);
                if (string.IsNullOrEmpty(sResult))
                {
                    _exeStatusMesg += ("WSManProxy::invoke() - Method invoke failure");
                    return null;
                }
                else
                {
                    _exeStatusMesg += ("WSManProxy::invoke() - Method invoke success");
                    // A response that is not well-formed XML makes LoadXml throw, which the catch
                    // turns into a null return with the exception and stack trace appended to the
                    // status message.
                    oDocument.LoadXml(sResult);
                }
            }
            catch (Exception ex)
            {
                oDocument = null;
                _exeStatusMesg = _exeStatusMesg + ex.Message + ex.StackTrace;
            }

            return oDocument;
        }

        /// <summary>
        /// Enumerate the instances of a class
        /// </summary>
        /// <param name="classURI">Class for which we need to enumerate instances</param>
        /// <returns>XMLDocument corresponding to the response </returns>
        protected XmlDocument[] Enumerate(string classURI)
        {
            // Returns null on failure and an array, possibly empty, on success; the enumerator is
            // stored in objEnumResponse, replacing whatever an earlier Enumerate left there.
            XmlDocument[] oResult = null;

            try
            {
                // Empty filter and dialect request all instances; the flag asks for each instance
                // together with its endpoint reference, which later code turns into instance URIs.
                objEnumResponse = (IWSManEnumerator)objSession.Enumerate(classURI, string.Empty, string.Empty, this.objWsman.EnumerationFlagReturnObjectAndEPR());

                if (objEnumResponse != null)
                {
                    oResult = GetResponseItems(objEnumResponse);
                    // _exeStatus becomes true even when the enumeration produced zero items, so
                    // callers distinguish no instances from failure by the array length versus
                    // null.
                    this._exeStatus = true;
                }
                else
                {
                    _exeStatus = false;
                    _exeStatusMesg = "Unable to enumerate instances. Response object was null";
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::Enumerate(): " + _exeStatusMesg);
                }
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message;
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::Enumerate():" + _exeStatusMesg);
            }

            return oResult;
        }

        /// <summary>
        /// Enumerate the instances of a class based on the specified filter
        /// </summary>
        /// <param name="classURI">URI of the class</param>
        /// <param name="filter">WQL filter to be applied</param>
        /// <returns>XMLDocument constaining the enumerated node</returns>
        protected XmlDocument[] Enumerate(string classURI, string filter)
        {
            XmlDocument[] oResult = null;

            try
            {
                // The dialect URI makes the filter be read as WQL; GetRegisterNameInstanceID, for
                // example, passes a Select ... where query through this overload.
                string dialect = "http://schemas.microsoft.com/wbem/wsman/1/WQL";
                objEnumResponse = (IWSManEnumerator)objSession.Enumerate(classURI, filter, dialect, this.objWsman.EnumerationFlagReturnObjectAndEPR());

                if (objEnumResponse != null)
                {
                    oResult = GetResponseItems(objEnumResponse);
                    this._exeStatus = true;
                }
                else
                {
                    _exeStatus = false;
                    _exeStatusMesg = "Unable to enumerate instances. Response object was null";
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::Enumerate(): " + _exeStatusMesg);
                }
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message;
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::Enumerate():" + _exeStatusMesg);
            }

            return oResult;
        }

        /// <summary>
        /// Convert the EPR to URI
        /// </summary>
        /// <param name="oEndPointNode">XmlNode corresponding to the EPR</param>
        /// <returns>URI corresponding to the given node</returns>
        protected string convertSelectorsToURI(XmlNode oEndPointNode)
        {
            // Passes no namespace, so the resulting URI begins its selectors directly after the
            // question mark.
            return convertSelectorsToURI(oEndPointNode, null);
        }

        /// <summary>
        /// Converts the endpoint node to URI with the given namespace
        /// </summary>
        /// <param name="oEndPointNode">Node for which URI has to be generated</param>
        /// <param name="sNamespace"> namespace to be used while generating the URI</param>
        /// <returns>URI corresponding to the given node with the given namespace</returns>
        protected string convertSelectorsToURI(XmlNode oEndPointNode, string sNamespace)
        {
            string sURI = string.Empty;

            // bFirst suppresses the plus sign before the first pair; a namespace selector, when
            // added, counts as that first pair.
            bool bFirst = true;
            if (oEndPointNode.HasChildNodes)
            {
                // The wsman and wsa prefixes used in the paths below must be registered in this
                // manager for SelectSingleNode to resolve them.
                XmlNamespaceManager oManager = CreateNsMgr(oEndPointNode);
                if (oManager != null)
                {
                    try
                    {
                        // The .// path searches all descendants, so the node passed can be the
                        // endpoint reference itself or any ancestor; the first ResourceURI in
                        // document order is used.
                        XmlNode node = oEndPointNode.SelectSingleNode(".//wsman:ResourceURI", oManager);

                        if (node != null)
                        {
                            sURI = node.InnerText + "?";
                            if (sNamespace != null && sNamespace.Length > 0)
                            {
                                sURI = sURI + "__cimnamespace=" + sNamespace;
                                bFirst = false;
                            }

                            // If there is no SelectorSet, oRefSetNode is null and the SelectNodes
                            // call throws; the catch logs it and the partial URI ending in a
                            // question mark is returned.
                            XmlNode oRefSetNode = oEndPointNode.SelectSingleNode(".//wsman:SelectorSet", oManager);
                            foreach (XmlNode oSelector in oRefSetNode.SelectNodes("wsman:Selector", oManager))
                            {
                                if (!bFirst)
                                {
                                    sURI = sURI + '+';
                                }
                                // A selector whose value is itself an endpoint reference is
                                // converted recursively, and the nested URI is appended as the
                                // selector text without a Name= part.
                                XmlNode oEndPointNodeChild = oSelector.SelectSingleNode("wsa:EndpointReference", oManager);
                                if (oEndPointNodeChild != null)
                                {
                                    sURI = sURI + convertSelectorsToURI(oEndPointNodeChild);
                                }
                                else
                                {
                                    // Plain selectors contribute Name=value with the value taken
                                    // verbatim from InnerText; no URL encoding is applied to
                                    // either side.
                                    sURI = sURI + string.Format("{0}={1}", oSelector.Attributes["Name"].Value, oSelector.InnerText);
                                }

                                bFirst = false;
                            }
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::convertSelectorsToURI() - No results for XPATH //ResourceURI");
                        }
                    }
                    catch (Exception ex)
                    {
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::convertSelectorsToURI() - Exception: " + ex.Message);
                    }
                }
                else
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::convertSelectorsToURI() - Namespace manager is NULL");
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::convertSelectorsToURI() - oEndPointNode has no child nodes");
            }

            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::convertSelectorsToURI() - URI is " + sURI);
            return sURI;
        }

        /// <summary>
        /// Writes the results to the log
        /// </summary>
        /// <param name="oResults">response xml that has to be processed</param>
        /// <returns>the concatenated xml of all results</returns>
        protected string DisplayResults(XmlNode[] oResults)
        {
            // Concatenates the OuterXml of each non-null node, each followed by a newline, and
            // both logs and returns the result; null entries are skipped, while a null array
            // throws in the foreach.
            string data = string.Empty;
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::DisplayResults ************* Start");

            foreach (XmlNode node in oResults)
            {

                if (node != null)
                {
                    data = data + node.OuterXml + System.Environment.NewLine;
                }
            }

            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, data + System.Environment.NewLine + "WSManProxy::DisplayResults ************* End");
            return data;
        }

        /// <summary>
        /// Gets the node list for the response xml
        /// </summary>
        /// <param name="responseParam">the response xml</param>
        /// <returns>the items of the response as xml documents</returns>
        protected XmlDocument[] GetResponseItems(IWSManEnumerator responseParam)
        {
            // Drains the enumerator into parsed documents. Items whose read or parse fails are
            // logged and skipped, so the array can be shorter than what the server sent; an empty
            // enumeration gives a zero-length array, and only a null enumerator or an exception
            // outside the item loop gives null.
            System.Collections.ArrayList oList = new System.Collections.ArrayList();
            XmlDocument[] oResult = null;
            int counter = 0;
            if (responseParam != null)
            {
                try
                {
                    // Each pass reads one item; the loop ends when the enumerator reports the end
                    // of its stream.
                    while (!responseParam.AtEndOfStream)
                    {
                        XmlDocument item = new XmlDocument();
                        item.XmlResolver = null;
                        if (item != null)
                        {
                            try
                            {
                                // ReadItem returns the item's XML text; LoadXml parses it into its
                                // own document, so every item is addressed independently by later
                                // XPath queries.
                                item.LoadXml(responseParam.ReadItem());
                                oList.Add(item);
                            }
                            catch (Exception ex)
                            {
                                DLCUtilLogger.Instance.WriteServerError(string.Empty, "WSManProxyBase::GetResponseItems() - failed to perform a ReadItem() on a response parameter.", ex);
                            }
                        }
                    }

                    // The list is copied into an array of exactly its size, keeping read order.
                    oResult = new XmlDocument[oList.Count];
                    if (oResult != null)
                    {
                        foreach (XmlDocument item in oList)
                        {
                            item.XmlResolver = null;
                            oResult[counter++] = item;
                        }
                    }
                    else
                    {
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::GetResponseItems() - Unable to create items[] xmldocument array");
                    }
                }
                catch (Exception ex)
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::GetResponseItems() - Exception: " + ex.Message);
                }
            }
            else
            {
               DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::GetResponseItems() - ResponseParm Param is NULl");
            }
            return oResult;
        }



        /// <summary>
        /// Gets the xml name space manager
        /// </summary>
        /// <param name="oNode">Node for which the manager needs to be returned</param>
        /// <returns>xml name space manager</returns>
        public static XmlNamespaceManager CreateNsMgr(XmlNode oNode)
        {
            // The manager shares the owning document's NameTable so it can be used with that
            // document's SelectNodes. wsman and wsa are always registered first, then every
            // xmlns:name declaration on oNode and on its first child. Returns null when oNode is
            // null or childless; passing an XmlDocument, whose OwnerDocument is null, throws
            // inside the try and also returns null.
            XmlNamespaceManager oResult = null;

            if (oNode != null && oNode.HasChildNodes)
            {
                try
                {
                    oResult = new XmlNamespaceManager(oNode.OwnerDocument.NameTable);

                    if (oResult != null)
                    {
                        oResult.AddNamespace("wsman", WSMANConsts.NameSpaceWSMan);
                        oResult.AddNamespace("wsa", WSMANConsts.AddressingWSMan);
                        foreach (XmlAttribute attr in oNode.Attributes)
                        {
                            // Only prefixed declarations are copied; a default xmlns declaration
                            // has an empty prefix and is not added, so unprefixed elements cannot
                            // be addressed through this manager.
                            if (attr.Prefix == "xmlns")
                            {
                                oResult.AddNamespace(attr.LocalName, attr.Value);
                            }
                        }

                        // The first child's declarations are read too; a first child without
                        // attributes, such as a text node, makes this loop throw into the catch,
                        // which returns the manager with the declarations added so far.
                        foreach (XmlAttribute attr in oNode.FirstChild.Attributes)
                        {
                            if (attr.Prefix == "xmlns")
                            {
                                oResult.AddNamespace(attr.LocalName, attr.Value);
                            }
                        }
                    }
                    else
                    {
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::CreateNsMgr - XML NS Mgr was not created");
                    }
                }
                catch (Exception ex)
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::CreateNsMgr - Exception:" + ex.Message);
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::CreateNsMgr - oNode param is NULL or has no children");
            }
            return oResult;
        }

        /// <summary>
        /// Get the prefix to the wsman instamce of the targeted class name.
        /// </summary>
        /// <param name="oNode">the targeted xml node</param>
        /// <returns>Prefix which is used by message xml to refer to the wsman instance targeted class name.</returns>
        public static string getDefinedNamespace(XmlNode oNode)
        {
            // Returns the prefix of oNode's first child, not of oNode itself; for an element
            // n1:Root whose first child is n1:Name the result is "n1". It is empty when oNode is
            // null or childless or when that first child has no prefix.
            string sNameSpace = string.Empty;
            if (oNode != null && oNode.HasChildNodes)
            {
                try
                {
                    if (oNode.FirstChild != null)
                    {
                        sNameSpace = oNode.FirstChild.Prefix;
                    }
                    else
                    {
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::getDefinedNamespace() - First child for node is NULL");
                    }
                }
                catch (Exception ex)
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::getDefinedNamespace - Exception:" + ex.Message);
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::getDefinedNamespace - oNode param is NULL or has no children");
            }
            return sNameSpace;
        }

        /// <summary>
        /// Finds the account instance of the given user name
        /// </summary>
        /// <param name="userName">user name as string </param>
        /// <param name="errorString">Returns the error string if applicable</param>
        /// <param name="accountInstanceUri">instance uri of the found account</param>
        /// <returns>XML Node corrsponding to the user instance</returns>
        protected XmlNode GetUserNode(string userName, out string errorString, out string accountInstanceUri)
        {
            // Looks for the account instance whose UserID equals userName and returns that UserID
            // element, reparsed into its own document, rather than the whole account; the matching
            // instance's endpoint URI is returned through accountInstanceUri. Returns null when no
            // instance matches or an exception occurs.
            string accountClassUri = string.Format("{0}{1}", WSMANConsts.baseuri, "root/dcim/CIM_Account");
            string xpathPrefix = string.Empty;
            string xpathDefinedPrefix = string.Empty;

            accountInstanceUri = string.Empty;

            XmlNode requestedUserNode = null;
            errorString = string.Empty;

            if (string.IsNullOrEmpty(accountClassUri))
            {
                errorString = "Unable to parse config file for CIM_Account instance info";
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::modifyUserCredentials()-: " + errorString);
                return null;
            }

            try
            {
                // Enumerates all account instances with their endpoint references; the endpoint
                // reference is what provides accountInstanceUri for the match.
                IWSManEnumerator objResponse = (IWSManEnumerator)objSession.Enumerate(accountClassUri, string.Empty, string.Empty, this.objWsman.EnumerationFlagReturnObjectAndEPR());

                if (objResponse != null)
                {
                    XmlDocument[] oResult = GetResponseItems(objResponse);

                    if ((oResult != null) && (oResult.Length > 0))
                    {
                        foreach (XmlDocument document in oResult)
                        {
                            // The prefix is recomputed for every item because each enumerated
                            // instance is a separate document that may declare its own prefix.
                            xpathDefinedPrefix = getDefinedNamespace(document.FirstChild);
                            if (!string.IsNullOrEmpty(xpathDefinedPrefix))
                            {
                                xpathPrefix = "//" + xpathDefinedPrefix + ":";
                            }
                            else
                            {
                                xpathPrefix = WSMANConsts.defaultPrefix;
                            }

                            string responseuserName = string.Empty;

                            XPathNavigator navi = document.CreateNavigator();

                            XsltArgumentList argsList = new XsltArgumentList();
                            argsList.AddParam("charToCount", string.Empty, document.ToString());

                            CustomContext ctx = new CustomContext(new NameTable(), argsList);

                            ctx.AddNamespace(xpathDefinedPrefix, document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));

                            // any invoke method
                            XPathExpression expression = XPathExpression.Compile(xpathPrefix + "UserID");
                            expression.SetContext(ctx);

                            XPathNavigator naviSelected = navi.SelectSingleNode(expression);

                            // An instance without a UserID element is skipped; errorString keeps
                            // the message from the last such instance.
                            if (naviSelected == null)
                            {
                                errorString = "Unable to find User ID in instance of CIM_Account";
                                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::modifyUserCredentials():" + errorString);
                                continue;
                            }
                            XmlDataDocument HostSvcTagDoc = new XmlDataDocument();
                            HostSvcTagDoc.XmlResolver = null;
                            HostSvcTagDoc.LoadXml(naviSelected.OuterXml);

                            responseuserName = HostSvcTagDoc.InnerText;

                            // String.CompareTo uses current-culture ordering, so names differing
                            // only in case do not match.
                            if (responseuserName.CompareTo(userName) == 0)
                            {
                                // The endpoint comes from the matching document, while the
                                // namespace manager is built from the first result's root; wsa is
                                // always registered by CreateNsMgr, so the lookup of
                                // wsa:EndpointReference resolves either way.
                                accountInstanceUri = convertSelectorsToURI(document.SelectSingleNode("//wsa:EndpointReference",
                                    CreateNsMgr(oResult[0].DocumentElement)));

                                requestedUserNode = HostSvcTagDoc.DocumentElement;

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, e.ToString());
            }

            return requestedUserNode;
        }

        /// <summary>
        /// Constructs the x path with prefix as //n1
        /// </summary>
        /// <param name="oDocument">xml document corresponding to the invoke method</param>
        /// <returns> constructed x path with prefix like //n1</returns>
        protected static string GetXpathPrefix(XmlDocument oDocument)
        {
            // Produces the //prefix: start of a descendant search. The document's first node is
            // passed, so the prefix is that of the root element's first child; a document starting
            // with an XML declaration has a childless first node and falls back to
            // WSMANConsts.defaultPrefix.
            string pre = getDefinedNamespace(oDocument.FirstChild);

            string xpathPrefix;
            if (!string.IsNullOrEmpty(pre))
            {
                xpathPrefix = "//" + pre + ":";
            }
            else
            {
                xpathPrefix = WSMANConsts.defaultPrefix;
            }
            return xpathPrefix;
        }

        /// <summary>
        /// Returns the x path with the specified prefix.
        /// </summary>
        /// <param name="nodeName">Name of the node the x path is to be created for</param>
        /// <param name="dnamespace">The namespace the document is using</param>
        /// <returns>The constructed x path</returns>
        protected static string GetXPathString(string nodeName, XmlNode dnamespace)
        {
            // Applies the same fallback and appends nodeName: a prefix p and nodeName Name give
            // //p:Name. The node passed is the one whose first child supplies the prefix.
            string xpathPrefix = WSMANConsts.defaultPrefix;
            string pre = getDefinedNamespace(dnamespace);

            if (!string.IsNullOrEmpty(pre))
            {
                xpathPrefix = "//" + pre + ":";
            }

            xpathPrefix += nodeName;

            return xpathPrefix;
        }

        /// <summary>
        /// Formats the input parameters to remote service into a xml string
        /// </summary>
        /// <param name="methodName">method name of the remote service</param>
        /// <param name="nameSpaceUri">the http string that is the namespace for the remote service besides the method name</param>
        /// <returns>formatted xml as a string</returns>
        public string FormatInputParameters(string methodName, string nameSpaceUri)
        {
            // An empty dictionary yields an input element without parameters, such as
            // <p:GetX_INPUT xmlns:p='ns'></p:GetX_INPUT>.
            return FormatInputParameters(methodName, nameSpaceUri, new Dictionary<String, String>());
        }

        /// <summary>
        /// Formats the input parameters to remote service into a xml string
        /// </summary>
        /// <param name="methodName">method name of the remote service</param>
        /// <param name="nameSpaceUri">the http string that is the namespace for the remote service besides the method name</param>
        /// <param name="parameters">method parameters as key value pair in which key is the name and value is the value for input parameter to the method</param>
        /// <returns>formatted input parameters as xml</returns>
        public string FormatInputParameters(string methodName, string nameSpaceUri, IDictionary parameters)
        {
            // Wraps each entry as <p:Key>Value</p:Key> inside <p:Method_INPUT>. Method
            // DeleteJobQueue, namespace ns and entry JobID=J1 give <p:DeleteJobQueue_INPUT
            // xmlns:p='ns'><p:JobID>J1</p:JobID></p:DeleteJobQueue_INPUT>. Keys and values are
            // inserted verbatim through string formatting, and their order follows the
            // dictionary's enumeration order.
            StringBuilder formattedInputParameters = new StringBuilder();
            formattedInputParameters.Append(
                string.Format("<p:{0}_INPUT xmlns:p='{1}'>", methodName, nameSpaceUri));
            foreach (DictionaryEntry param in parameters)
            {
                formattedInputParameters.Append(string.Format("<p:{0}>{1}</p:{0}>", param.Key, param.Value));
            }

            formattedInputParameters.Append(string.Format(@"</p:{0}_INPUT>", methodName));

            XmlDocument tempFoermattedParameters = new XmlDocument();
            tempFoermattedParameters.XmlResolver = null;
            try
            {
                // The trial parse checks that the built string is well-formed XML; the parsed
                // document is discarded and the string itself is returned.
                tempFoermattedParameters.LoadXml(formattedInputParameters.ToString());

            }
            catch (System.FormatException ex)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::FormatInputParameters() - Invalid XML string." + ex.ToString());
            }

            return formattedInputParameters.ToString();
        }

        /// <summary>
        /// Formats the input parameters to remote service into a xml string
        /// </summary>
        /// <param name="methodName">method name of the remote service</param>
        /// <param name="nameSpaceUri">the http string that is the namespace for the remote service besides the method name</param>
        /// <param name="parameters">method parameters as arraylist in which each item consist of method param name as in [0] and value as in [1] </param>
        /// <returns>formatted input parameters as xml</returns>
        public string FormatInputParameters(string methodName, string nameSpaceUri, ArrayList parameters)
        {
            // Items must be string arrays with the parameter name at index 0 and the value at
            // index 1; any other item type throws when the foreach casts it. Unlike the dictionary
            // form, names may repeat, which ScheduleJobs relies on to send several JobArray
            // entries in list order.
            StringBuilder formattedInputParameters = new StringBuilder();
            formattedInputParameters.Append(
                string.Format("<p:{0}_INPUT xmlns:p= \"{1}\">", methodName, nameSpaceUri));
            foreach (string[] param in parameters)
            {
                formattedInputParameters.Append(string.Format("<p:{0}>{1}</p:{0}>", param[0], param[1]));
            }

            formattedInputParameters.Append(string.Format(@"</p:{0}_INPUT>", methodName));

            //Testing input string for validity
            XmlDocument tempFoermattedParameters = new XmlDocument();
            tempFoermattedParameters.XmlResolver = null;
            try
            {
                tempFoermattedParameters.LoadXml(formattedInputParameters.ToString());

            }
            catch (System.FormatException ex)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::FormatInputParameters() - Invalid XML string." + ex.ToString());
            }
            return formattedInputParameters.ToString();
        }

        /// <summary>
        /// Reads the job referenced by the response of an invoked method and gets its current state
        /// </summary>
        /// <param name="requestDocument">Request Document as returned from the invoke method</param>
        /// <returns>the job on success else null</returns>
        public DCIM_LifecycleJob CheckJobStatus(XmlDocument requestDocument)
        {
            // Turns a method response that references a job into the job's current state: find the
            // job reference element, convert it to a resource URI, Get it with retries, then
            // deserialize it. Returns null when the Get never succeeds or deserialization fails.
            string jobUri = string.Empty;
            DCIM_LifecycleJob lifeCycleJob = null;

            string xpathPrefix = GetXpathPrefix(requestDocument);

            // Most responses carry the job reference in an element named Job under the response's
            // prefix.
            string uriField = xpathPrefix + "Job";

            //Reboot jobs are returned as RebootJobID instead of Job
            if (requestDocument.DocumentElement.Name.Contains("CreateReboot"))
            {
                uriField = xpathPrefix + "RebootJobID";
            }

            // The prefix is read from the same first node GetXpathPrefix used, so the context
            // registered below matches the prefix in uriField.
            string pre = getDefinedNamespace(requestDocument.FirstChild);

            XPathNavigator navi = requestDocument.CreateNavigator();

            XsltArgumentList argsList = new XsltArgumentList();
            argsList.AddParam("charToCount", string.Empty, requestDocument.ToString());

            CustomContext ctx = new CustomContext(new NameTable(), argsList);

            // Registering the prefix's namespace lets the compiled path resolve; the charToCount
            // argument list goes into the context alongside it.
            ctx.AddNamespace(pre, requestDocument.FirstChild.GetNamespaceOfPrefix(pre));

            XPathExpression expression = XPathExpression.Compile(uriField);
            expression.SetContext(ctx);

            // Selects the first Job or RebootJobID element; it contains an endpoint reference
            // whose ResourceURI and selectors identify the job.
            XPathNavigator naviSelected = navi.SelectSingleNode(expression);

            XmlDataDocument jobReferenceDoc = null;
            if (naviSelected != null)
            {
                jobReferenceDoc = new XmlDataDocument();
                jobReferenceDoc.XmlResolver = null;
                // Reparsing gives convertSelectorsToURI a standalone element whose descendants
                // include the ResourceURI and SelectorSet.
                jobReferenceDoc.LoadXml(naviSelected.OuterXml);
            }

            // When the response had no such element, jobUri stays empty and the Get loop below
            // runs against an empty URI.
            if (jobReferenceDoc != null)
            {
                jobUri = convertSelectorsToURI(jobReferenceDoc.DocumentElement);
            }

            // Responses from methods whose root name contains InstallFrom or CreateReboot point at
            // DCIM_SoftUpdateConcreteJob; the class name is replaced with
            // WSMANClasses.LifecycleJobClassname so the Get returns the job class deserialized
            // below.
            if (requestDocument.DocumentElement.Name.Contains("InstallFrom") || requestDocument.DocumentElement.Name.Contains("CreateReboot"))
            {
                jobUri = jobUri.Replace("DCIM_SoftUpdateConcreteJob", WSMANClasses.LifecycleJobClassname);
            }

            string result = string.Empty;
            int counter = 0;

            // At most five attempts; each failure sleeps 10 seconds, so a job that never becomes
            // readable costs about 50 seconds of sleep before giving up. The first successful Get
            // breaks out immediately.
            while (counter < 5)
            {
                try
                {
                    // A Get that returns without throwing ends the loop even if its text is empty;
                    // the emptiness check comes after the loop.
                    result = objSession.Get(jobUri, 0);
                }
                catch (Exception exc)
                {
                    DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "WSManProxy::CheckJobStatus() - objSession failed.", exc);
                    counter++;

                    System.Threading.Thread.Sleep(10000);
                    continue;
                }
                break;
            }

            if (!string.IsNullOrEmpty(result))
            {
                // In the simulated setup the response text is rewritten with fixed string
                // replacements before deserialization; these only take effect when the text
                // matches them exactly, attribute order included.
                if (WSMANConsts.IsSimulatedSetup)
                {
                    result = result.Replace("http://schemas.microsoft.com/wbem/wsman/1/wmi/root/dcim", "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2");
                    result = result.Replace("xmlns:cim=\"http://schemas.dmtf.org/wbem/wscim/1/common\" xsi:type=\"p:DCIM_LifecycleJob_Type\" xml:lang=\"en-US\"", string.Empty);
                }

                StringReader stringReader = new StringReader(result);

                try
                {
                    // Deserialization reads the whole response text; _exeStatus is set only on
                    // this success path and is left unchanged otherwise.
                    lifeCycleJob = Deserialze<DCIM_LifecycleJob>(stringReader);

                    this._exeStatus = true;
                }
                catch (Exception ex)
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::CheckJobStatus() - Deserilaztion failed." + ex.ToString());
                }
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::CheckJobStatus() - Unable to get instance of ConcreteJob");
            }

            return lifeCycleJob;
        }

        /// <summary>
        /// Gets the lifecycle job with the given id
        /// </summary>
        /// <param name="jobID">job ID as a string</param>
        /// <returns>the job on success else null</returns>
        public DCIM_LifecycleJob QueryFWJob(string jobID)
        {
            DCIM_LifecycleJob targetInstance = null;

            string resourceURI = string.Empty;

            // The job is addressed directly by its InstanceID plus the root/dcim namespace
            // selector; jobID is inserted as is, so JID_1 yields a URI ending in
            // DCIM_LifecycleJob?InstanceID=JID_1+__cimnamespace=root/dcim.
            resourceURI = string.Format("{0}{1}{2}", "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob?InstanceID=", jobID, "+__cimnamespace=root/dcim");

            try
            {
                string response = objSession.Get(resourceURI, 0);

                if (!string.IsNullOrEmpty(response))
                {
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.LoadXml(response);

                    try
                    {
                        // This overload reads through an XmlNodeReader over the parsed document; a
                        // root element that the serializer does not map to DCIM_LifecycleJob makes
                        // Deserialize throw, logged here, and the method returns null.
                        targetInstance = Deserialze<DCIM_LifecycleJob>(document);
                    }
                    catch (Exception ex)
                    {
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::CheckJobStatusForFWUpdate() - Deserilaztion failed.");
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::CheckJobStatusForFWUpdate() - Deserilaztion failed." + ex.ToString());
                    }
                }
                else
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::CheckJobStatusForFWUpdate() - Unable to get instance of DCIM_LifeCycleJob");
                }
            }
            catch (Exception e)
            {
                // Covers failures of the Get itself and of LoadXml; both return null, so callers
                // such as QueryAJob see the same result as for a missing job.
                DLCUtilLogger.Instance.WriteServerError(_logPrefix, e.Message, e);
                targetInstance = null;
            }

            return targetInstance;
        }

        /// <summary>
        /// Deletes a firmware update job from the job queue
        /// </summary>
        /// <param name="jobID">id of the job to be deleted</param>
        /// <returns>true if successful</returns>
        public bool DeleteFWUpdateJob(string jobID)
        {
            bool processed = false;
            // Removes the job through DeleteJobQueue on the job service using the ArrayList
            // InvokeMethod, which resolves the target via getFWServiceInstanceInfo and leaves the
            // selector order alone for this method. DeleteLifecycleJob makes the same call through
            // the dictionary overload instead.
            string method = WSMethods.DeleteJobQueue;
            string classUri = WSMANConsts.baseuri + "root/dcim/DCIM_JobService";
            ArrayList parameters = new ArrayList();
            parameters.Add(new string[2] { WSMANConsts.JobID, jobID });
            try
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, string.Format("{0} WsSoftwareUpdate::DeleteFWUpdateJob() - ClassUri:{1}, Job ID:{2}, Method Name:{3}", _logPrefix, classUri, jobID, method));
                // The parameter list carries the single JobID pair in the string-array layout the
                // ArrayList overload expects.
                processed = InvokeMethod(method, classUri, parameters);
            }
            catch (Exception e)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WsSoftwareUpdate::DeleteFWUpdateJob() - An Exception Occurred." + e.Message);
            }
            return processed;
        }

        /// <summary>
        /// Gets the namespace and the instance uri of the first instance of a service class
        /// </summary>
        /// <param name="classUri">Class for which we need to enumerate instances</param>
        /// <param name="namespaceuri">namespace corresponding to the specified class</param>
        /// <param name="instanceuri">Uri of the instance</param>
        /// <param name="errorString">Error if Applicable</param>
        /// <returns>true if the instance was found</returns>
        public bool GetServiceInstanceInfo(string classUri, out string namespaceuri, out string instanceuri, out string errorString)
        {
            // Enumerates classUri and uses only the first instance: its endpoint reference becomes
            // instanceuri, and the namespace of the first child under its root becomes
            // namespaceuri, which FormatInputParameters uses for the p: prefix. Zero items return
            // false with errorString still empty, so callers must test the return value, not only
            // errorString.
            bool instanceUriFound = false;
            errorString = string.Empty;

            namespaceuri = string.Empty;
            instanceuri = string.Empty;

            try
            {
                // Requests objects together with endpoint references; the endpoint reference of
                // the first instance is the part used.
                IWSManEnumerator objResponse = (IWSManEnumerator)objSession.Enumerate(classUri, string.Empty, string.Empty, this.objWsman.EnumerationFlagReturnObjectAndEPR());

                if (objResponse != null)
                {
                    XmlDocument[] oResult = GetResponseItems(objResponse);

                    if ((oResult != null) && (oResult.Length > 0))
                    {
                        // The wsa:EndpointReference search is document-wide, so the first
                        // reference anywhere in the first instance's document is used.
                        string instanceUri = convertSelectorsToURI(oResult[0].SelectSingleNode("//wsa:EndpointReference", CreateNsMgr(oResult[0].DocumentElement)));

                        if (string.IsNullOrEmpty(instanceUri))
                        {
                            errorString = "Instance URI is NULL or empty";
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxyBase::GetServiceInstanceInfo() - " + errorString);
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxyBase::GetServiceInstanceInfo() - URI: " + instanceUri);
                            instanceuri = instanceUri;

                            XmlNode[] nodeList = new XmlNode[oResult.Length];
                            if (nodeList.Length > 0)
                            {
                                int counter = 0;
                                foreach (XmlDocument document in oResult)
                                {
                                    nodeList[counter++] = document.DocumentElement;
                                }
                                // For a root wrapping an element that declares namespace ns,
                                // namespaceuri becomes ns; this value is later written as xmlns:p
                                // in method input, so it has to be the service's method namespace.
                                namespaceuri = nodeList[0].FirstChild.NamespaceURI;
                                instanceUriFound = true;
                            }
                            else
                            {
                                errorString = "Unable to parse responses for NS uri";
                                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxyBase::GetServiceInstanceInfo() - " + errorString);
                            }
                        }
                    }
                }
                else
                {
                    errorString = "Unable to enumerate instances of service";
                }
            }
            catch (Exception e)
            {
                // Message and stack trace are combined so callers that only log errorString still
                // get the call site.
                errorString = e.Message + e.StackTrace;
            }

            return instanceUriFound;
        }

        /// <summary>
        /// Searches for a given key in the xml document and returns the value
        /// </summary>
        /// <param name="responseDocument">The document to search</param>
        /// <param name="key">The key to get the value from</param>
        /// <param name="errorString">Any error captured is returned in this parameter</param>
        /// <returns>the key's value</returns>
        protected string ReadKeyValue(XmlDocument responseDocument, string key, out string errorString)
        {
            // Succeeds only when exactly one element matches key; zero or several matches yield
            // null with an explanatory errorString, for instance "Unexpected number of values for
            // key ReturnValue, count: 2" when two are present.
            try
            {
                IList<string> values = ReadKeyValues(responseDocument, key, out errorString);
                // ReadKeyValues signals its own failure through errorString, so that is checked
                // before the count.
                if (errorString.Length == 0)
                {
                    if (values.Count == 1)
                    {
                        return values[0];
                    }

                    errorString = "Unexpected number of values for key " + key + ", count: " + values.Count;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + " ReadKeyValue() - " + errorString);
                }
                else
                {
                    errorString = "Failed to retrieve values. " + errorString;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + " ReadKeyValue() - " + errorString);
                }
            }
            catch (Exception ex)
            {
                errorString = ex.Message + ex.StackTrace;
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + " ReadKeyValue() - An Exception Occurred." + ex.Message);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Reads the values for a key from an xmlDocument
        /// </summary>
        /// <param name="document">The document to search</param>
        /// <param name="key">The key to get the values from</param>
        /// <param name="errorString">Any error captured is returned in this parameter</param>
        /// <returns>List of values of the key</returns>
        protected IList<string> ReadKeyValues(XmlDocument document, string key, out string errorString)
        {
            // Collects the text of every descendant element named key under the response's prefix,
            // in document order. Newline characters are stripped from each value and an element
            // with empty text is reported as "4096". errorString is empty on success and set when
            // nothing matches; the returned list itself is never null.
            List<string> returnValues = new List<string>();

            CreateNsMgr(document.FirstChild);

            string xpathPrefix = GetXpathPrefix(document);

            string pre = getDefinedNamespace(document.FirstChild);

            XPathNavigator navi = document.CreateNavigator();

            XsltArgumentList argsList = new XsltArgumentList();
            argsList.AddParam("charToCount", string.Empty, document.ToString());

            CustomContext ctx = new CustomContext(new NameTable(), argsList);

            // Registering the prefix is what lets the compiled //prefix:key path resolve against
            // the document.
            ctx.AddNamespace(pre, document.FirstChild.GetNamespaceOfPrefix(pre));

            XPathExpression expression = XPathExpression.Compile(xpathPrefix + key);
            expression.SetContext(ctx);

            // Select returns all matches, unlike the SelectSingleNode lookups elsewhere, so
            // repeated keys are reported as several values.
            XPathNodeIterator naviSelected = navi.Select(expression);

            if (naviSelected != null)
            {
                if (naviSelected.Count > 0)
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "ReadKeyValues() - Parsed " + naviSelected.Count + " nodes for key:" + key);
                    foreach (XPathNavigator oSelector in naviSelected)
                    {
                        string retVal = string.Empty;
                        XmlDataDocument valueDoc = new XmlDataDocument();
                        valueDoc.XmlResolver = null;
                        valueDoc.LoadXml(oSelector.OuterXml);

                        // Only line feeds are removed; carriage returns and surrounding spaces
                        // stay, so a value surrounded by spaces will not equal "0" in later string
                        // comparisons.
                        retVal = valueDoc.InnerText.Replace("\n", "");
                        if (string.IsNullOrEmpty(retVal))
                        {
                            // Empty text becomes "4096", one of the two values
                            // IsXmlStatusSuccessful accepts.
                            retVal = "4096";
                        }
                        returnValues.Add(retVal);
                    }
                    errorString = string.Empty;
                }
                else
                {
                    errorString = "No nodes returned in document for key:" + key;
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "ReadKeyValues() - " + errorString);
                }
            }
            else
            {
                errorString = "No nodes returned in document for key:" + key;
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "ReadKeyValues() - " + errorString);
            }
            return returnValues;
        }

        /// <summary>
        /// Parses the raid system view response and returns status as true if return value is 0 i.e success
        /// </summary>
        /// <param name="responseDocument">Response to be parsed</param>
        /// <param name="errString">Gets the detailedinfo codes if the job fails</param>
        /// <returns>true if the job is successful i.e return value 0</returns>
        public bool IsXmlStatusSuccessfulRaid(XmlDocument responseDocument, out string errString)
        {
            // True only when ReturnValue is exactly "0". Otherwise errString receives the
            // MessageID text, or a fixed message when MessageID or ReturnValue is missing, and the
            // Message text is only logged. A null document returns false with errString left
            // empty.
            errString = string.Empty;

            if (responseDocument != null)
            {
                string xpathPrefix;
                string pre = getDefinedNamespace(responseDocument.FirstChild);

                if (!string.IsNullOrEmpty(pre))
                {
                    xpathPrefix = "//" + pre + ":";
                }
                else
                {
                    xpathPrefix = WSMANConsts.defaultPrefix;
                }

                string returnValue = string.Empty;

                XPathNavigator navi = responseDocument.CreateNavigator();

                XsltArgumentList argsList = new XsltArgumentList();
                argsList.AddParam("charToCount", string.Empty, responseDocument.ToString());

                CustomContext ctx = new CustomContext(new NameTable(), argsList);

                ctx.AddNamespace(pre, responseDocument.FirstChild.GetNamespaceOfPrefix(pre));

                // any invoke method
                XPathExpression expression = XPathExpression.Compile(xpathPrefix + "ReturnValue");
                expression.SetContext(ctx);

                XPathNavigator naviSelected = navi.SelectSingleNode(expression);

                if (naviSelected != null)
                {
                    XmlDataDocument HostSvcTagDoc = new XmlDataDocument();
                    HostSvcTagDoc.XmlResolver = null;
                    HostSvcTagDoc.LoadXml(naviSelected.OuterXml);

                    returnValue = HostSvcTagDoc.InnerText;

                    // Compared as a string, so values such as "00" count as failure.
                    if (returnValue == "0")
                    {
                        return true;
                    }

                    // MessageID and Message are each looked up with their own navigator and
                    // context, all using the same prefix mapping as the ReturnValue lookup.
                    XPathNavigator navig = responseDocument.CreateNavigator();

                    XsltArgumentList xsLTArgumentList = new XsltArgumentList();
                    xsLTArgumentList.AddParam("charToCount", string.Empty, responseDocument.ToString());

                    CustomContext customContext = new CustomContext(new NameTable(), xsLTArgumentList);

                    customContext.AddNamespace(pre, responseDocument.FirstChild.GetNamespaceOfPrefix(pre));

                    // any invoke method
                    XPathExpression xPathExpression = XPathExpression.Compile(xpathPrefix + "MessageID");
                    xPathExpression.SetContext(customContext);

                    XPathNavigator
                        navigCurrent = navig.SelectSingleNode(xPathExpression);


                    string messageString = string.Empty;

                    XPathNavigator faultNavigator = responseDocument.CreateNavigator();

                    XsltArgumentList xsLTFaultArgumentList = new XsltArgumentList();
                    xsLTFaultArgumentList.AddParam("charToCount", string.Empty, responseDocument.ToString());

                    CustomContext customFaultContext = new CustomContext(new NameTable(), xsLTFaultArgumentList);

                    customFaultContext.AddNamespace(pre, responseDocument.FirstChild.GetNamespaceOfPrefix(pre));

                    // any invoke method
                    XPathExpression xPathFaultExpression = XPathExpression.Compile(xpathPrefix + "Message");
                    xPathFaultExpression.SetContext(customFaultContext);

                    XPathNavigator faultSelected = faultNavigator.SelectSingleNode(xPathFaultExpression);

                    // Message is optional; when absent the log line shows an empty message.
                    if (faultSelected != null)
                    {
                        XmlDataDocument faultXmlDataDoc = new XmlDataDocument();
                        faultXmlDataDoc.XmlResolver = null;
                        faultXmlDataDoc.LoadXml(faultSelected.OuterXml);

                        messageString = faultXmlDataDoc.InnerText;
                    }

                    // MessageID is what callers receive through errString; InvokeMethodRaid copies
                    // it into _exeStatusMesg.
                    if (navigCurrent != null)
                    {
                        XmlDataDocument recheckXmlDataDoc = new XmlDataDocument();
                        recheckXmlDataDoc.XmlResolver = null;
                        recheckXmlDataDoc.LoadXml(navigCurrent.OuterXml);

                        errString = recheckXmlDataDoc.InnerText;

                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxyBase::IsXmlStatusSuccessfulRaid(): " +
                            "\r\nDetails: MessageID: " + errString + "\r\nMessage: " + messageString);

                    }
                    else
                    {
                        errString = "Unable to get the Error Message";

                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "WSManProxyBase::IsXmlStatusSuccessfulRaid()" + errString);
                    }
                }
                else
                {
                    errString = "Unable to parse the return value";

                    DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "WSManProxyBase::IsXmlStatusSuccessfulRaid()" + errString);
                }

            }
            return false;
        }
        /// <summary>
        /// Parses the response and returns status as true if return value is 0 i.e success
        /// or 4096 i.e PRU job is created to complete the task.
        /// </summary>
        /// <param name="document">xmldocument to be parsed</param>
        /// <param name="statusCode">0 successful 4096 PRU job created unsuccessful</param>
        /// <returns>true if return value is 0 or 4096</returns>
        public bool IsXmlStatusSuccessful(XmlDocument document, out string statusCode)
        {
            statusCode = "2"; //not equal to 4096/0 as it will be initialized below when it is parsed from return value

            // Accepts exactly one ReturnValue equal to "0" or "4096"; statusCode is set only on
            // that success path and otherwise stays "2". A null document throws here, and the
            // InvokeMethod overloads that pass invoke's possibly null result rely on their own
            // catch blocks to report false.
            if (!document.HasChildNodes)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "IsXmlStatusSuccessful() - Returning False. The document response does not contain child nodes.");
                return false;
            }

            string errorString;
            IList<string> returnValues = ReadKeyValues(document, "ReturnValue", out errorString);

            if (errorString.Length > 0)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "IsXmlStatusSuccessful() - Returning False. ReadKeyValues 'ReturnValue' returned error:" + errorString);
                return false;
            }

            // Two or more ReturnValue elements anywhere in the document count as failure, just
            // like none.
            if ((returnValues == null) || (returnValues.Count < 1) || (returnValues.Count > 1))
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "IsXmlStatusSuccessful() - Returning False. Incorrect number of values returned during the status check.");
                return false;
            }

            // Any other code, such as an error ReturnValue, fails; the rejected value appears only
            // in the log, not in statusCode.
            if ((returnValues[0] != "0") && (returnValues[0] != "4096"))
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "IsXmlStatusSuccessful() - Returning False. Status check of the call expected 0, but returned " + returnValues[0]);
                return false;
            }
            statusCode = returnValues[0];
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "IsXmlStatusSuccessful() - Returning True.");
            return true;
        }


        /// <summary>
        /// Deserializes any xml data (xpath) to a particular type (the type has to match the output of ReadData from IIC)
        /// </summary>
        /// <typeparam name="T">type of object to be returned</typeparam>
        /// <param name="serialzedData">the serialized data</param>
        /// <returns>deserialzed object</returns>
        public static T Deserialze<T>(XmlNode serialzedData)
        {
            // A new XmlSerializer is created per call and the reader is disposed when
            // deserialization ends; the node must be the element the serializer maps to T,
            // otherwise Deserialize throws InvalidOperationException to the caller.
            object deserializedData = null;

            using (XmlNodeReader xReader = new XmlNodeReader(serialzedData))
            {
                XmlSerializer s = new XmlSerializer(typeof(T));
                deserializedData = s.Deserialize(xReader);
            }
            return (T)deserializedData;
        }

        /// <summary>
        /// Deserializes any xml data (xpath) to a particular type (the type has to match the output of ReadData from IIC)
        /// </summary>
        /// <typeparam name="T">type of object to be returned</typeparam>
        /// <param name="serialzedData">the serialized data</param>
        /// <returns>deserialzed object</returns>
        public static T Deserialze<T>(StringReader serialzedData)
        {
            object deserializedData = null;

            // Same as the node overload but reading text; the StringReader is not disposed by this
            // method.
            XmlSerializer s = new XmlSerializer(typeof(T));
            deserializedData = s.Deserialize(serialzedData);

            return (T)deserializedData;
        }


        /// <summary>
        /// generic way to call enumerate method and can return result object of any type
        /// </summary>
        /// <typeparam name="T">
        /// Type of the result object to be returned. For eg if you'd like to enumerate DCIM_SystemEventLog then you should specify typeparam as DCIM_SystemEventLog 
        /// and assign return value to object of DCIM_SystemEventLog type
        /// </typeparam>
        /// <param name="classUri">URI for a class</param>
        /// <param name="methodName">name of the method</param>
        /// <returns>enumerated responses are sent into a list of objects</returns>
        public IList<T> Enumerate<T>(string classUri, string methodName)
        {
            // For each enumerated instance, picks the first element named methodName under that
            // instance's prefix and deserializes it into T. Zero instances give an empty list; any
            // exception gives null with _exeStatusMesg set, and an instance lacking the element
            // leaves empty text whose deserialization throws, discarding the whole result.
            List<T> enumerateResponseList = new List<T>();

            try
            {
                IWSManEnumerator objResponse = (IWSManEnumerator)objSession.Enumerate(classUri, string.Empty, string.Empty, this.objWsman.EnumerationFlagReturnObjectAndEPR());

                if (objResponse != null)
                {
                    XmlDocument[] oResult = GetResponseItems(objResponse);

                    if (oResult != null && oResult.Length > 0)
                    {
                        foreach (XmlDocument document in oResult)
                        {
                            string xpathDefinedPrefix = getDefinedNamespace(document.FirstChild);
                            XmlNamespaceManager namespaceManager = CreateNsMgr(document.FirstChild);

                            string xmlResult = String.Empty;

                            XPathNavigator navi = document.CreateNavigator();

                            XsltArgumentList argsList = new XsltArgumentList();
                            argsList.AddParam("charToCount", string.Empty, document.ToString());

                            CustomContext ctx = new CustomContext(new NameTable(), argsList);

                            ctx.AddNamespace(xpathDefinedPrefix, document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));
                            // GetNamespaceOfPrefix returns an empty string for an undeclared
                            // prefix; only the prefix wsinst then receives a substitute namespace,
                            // built from a base URI constant plus methodName.
                            if (string.IsNullOrEmpty(document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix).Trim()))
                            {
                                if (string.Equals(xpathDefinedPrefix.ToLower().Trim(), "wsinst"))
                                {
                                    //Namespace Parsing failed because the response didn't specify namespace prefixes. Construct a default prefix instead.
                                    ctx.AddNamespace(xpathDefinedPrefix, WSMANConsts.osdsvcdellbaseuri + methodName);
                                }
                            }
                            // match the element named after the method in the response
                            XPathExpression expression = XPathExpression.Compile("//" + xpathDefinedPrefix + ":" + methodName);
                            expression.SetContext(ctx);

                            // Only the first match per instance is taken; for methodName
                            // DCIM_SystemEventLog the expression is //prefix:DCIM_SystemEventLog.
                            XPathNavigator naviSelected = navi.SelectSingleNode(expression);

                            if (naviSelected != null)
                            {
                                XmlDataDocument HostSvcTagDoc = new XmlDataDocument();
                                HostSvcTagDoc.XmlResolver = null;
                                HostSvcTagDoc.LoadXml(naviSelected.OuterXml);

                                // Reparsing the selected subtree gives standalone XML text for the
                                // serializer, so T must map that element as its root.
                                xmlResult = HostSvcTagDoc.OuterXml;

                            }

                            // Only this overload rewrites simulated-setup namespaces; the filtered
                            // overload below passes the text through unchanged.
                            if (WSMANConsts.IsSimulatedSetup)
                            {
                                xmlResult = xmlResult.Replace("http://schemas.microsoft.com/wbem/wsman/1/wmi/root/dcim", "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2");
                                xmlResult = xmlResult.Replace("xmlns:cim=\"http://schemas.dmtf.org/wbem/wscim/1/common\" xsi:type=\"p:DCIM_VFlashView_Type\"", string.Empty);
                            }

                            StringReader stringReader = new StringReader(xmlResult);

                            T enumeratedrResponse = Deserialze<T>(stringReader);

                            enumerateResponseList.Add(enumeratedrResponse);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message;
                return null;
            }

            return enumerateResponseList;
        }

        /// <summary>
        /// generic way to call enumerate method and can return result object of any type
        /// </summary>
        /// <typeparam name="T">
        /// Type of the result object to be returned. For eg if you'd like to enumerate DCIM_SystemEventLog then you should specify typeparam as DCIM_SystemEventLog 
        /// and assign return value to object of DCIM_SystemEventLog type
        /// </typeparam>
        /// <param name="classUri">URI for a class</param>
        /// <param name="methodName">name of the method</param>
        /// <param name="filter">WQL filter to be applied</param>
        /// <param name="dialect">Language of the filter</param>
        /// <returns>enumerated responses are sent into a list of objects</returns>
        public IList<T> Enumerate<T>(string classUri, string methodName, string filter, string dialect)
        {
            // Same extraction as the unfiltered overload, with filter and dialect passed to the
            // enumeration, for example a WQL query with the WQL dialect URI; no simulated-setup
            // rewriting is applied.
            List<T> enumerateResponseList = new List<T>();


            try
            {
                IWSManEnumerator objResponse = (IWSManEnumerator)objSession.Enumerate(classUri, filter, dialect, this.objWsman.EnumerationFlagReturnObjectAndEPR());

                if (objResponse != null)
                {
                    XmlDocument[] oResult = GetResponseItems(objResponse);

                    if (oResult != null && oResult.Length > 0)
                    {
                        foreach (XmlDocument document in oResult)
                        {
                            string xpathDefinedPrefix = getDefinedNamespace(document.FirstChild);
                            XmlNamespaceManager namespaceManager = CreateNsMgr(document.FirstChild);

                            string xmlResult = String.Empty;

                            XPathNavigator navi = document.CreateNavigator();

                            XsltArgumentList argsList = new XsltArgumentList();
                            argsList.AddParam("charToCount", string.Empty, document.ToString());

                            CustomContext ctx = new CustomContext(new NameTable(), argsList);

                            ctx.AddNamespace(xpathDefinedPrefix, document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));
                            if (string.IsNullOrEmpty(document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix).Trim()))
                            {
                                if (string.Equals(xpathDefinedPrefix.ToLower().Trim(), "wsinst"))
                                {
                                    //Namespace Parsing failed because the response didn't specify namespace prefixes. Construct a default prefix instead.
                                    ctx.AddNamespace(xpathDefinedPrefix, WSMANConsts.osdsvcdellbaseuri + methodName);
                                }
                            }
                            // match the element named after the method in the response
                            XPathExpression expression = XPathExpression.Compile("//" + xpathDefinedPrefix + ":" + methodName);
                            expression.SetContext(ctx);

                            XPathNavigator naviSelected = navi.SelectSingleNode(expression);

                            if (naviSelected != null)
                            {
                                XmlDataDocument HostSvcTagDoc = new XmlDataDocument();
                                HostSvcTagDoc.XmlResolver = null;
                                HostSvcTagDoc.LoadXml(naviSelected.OuterXml);

                                xmlResult = HostSvcTagDoc.OuterXml;

                            }

                            StringReader stringReader = new StringReader(xmlResult);

                            T enumeratedrResponse = Deserialze<T>(stringReader);

                            enumerateResponseList.Add(enumeratedrResponse);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message;
                return null;
            }

            return enumerateResponseList;
        }

        /// <summary>
        /// Invokes a method, formats the input based on the return values provided in the parameter and then checks the job status.
        /// </summary>
        /// <param name="methodName">method name of the remote service</param>
        /// <param name="classUri">URI for the class that has the instance of Method (such as DCIM_LifecycleJob URI)</param>
        /// <param name="parameters">parameters for the method</param>
        /// <returns>the created job on success else null</returns>
        public DCIM_LifecycleJob InvokeLifecycleJob(string methodName, string classUri, IDictionary parameters)
        {
            // Resolves the service instance for classUri, formats the input in that instance's
            // namespace and hands off to the string overload. A failed lookup or empty methodName
            // returns null without invoking anything.
            DCIM_LifecycleJob lifecycleJob = null;
            try
            {
                string errorString;
                string namespaceUri;
                string instanceUri;

                bool success = GetServiceInstanceInfo(classUri, out namespaceUri, out instanceUri, out errorString);

                // All of these must hold, including an empty errorString; GetServiceInstanceInfo
                // can return false with errorString empty, which the success flag catches.
                if (success && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(errorString))
                {
                    string xml = FormatInputParameters(methodName, namespaceUri, parameters);

                    lifecycleJob = InvokeLifecycleJob(methodName, instanceUri, xml);
                }
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message + ex.StackTrace;
            }

            return lifecycleJob;
        }


        /// <summary>
        /// Invokes a method, formats the input based on the return values provided in the parameter and then checks the job status.
        /// </summary>
        /// <param name="queryIntervalMs">interval in ms to check job status</param>
        /// <param name="methodName">method name of the remote service</param>
        /// <param name="classUri">URI for the class that has the instance of Method (such as DCIM_LifecycleJob URI)</param>
        /// <param name="parameters">parameters for the method</param>
        /// <returns>the created job on success else null</returns>
        public DCIM_LifecycleJob InvokeRebootJob(ushort queryIntervalMs, string methodName, string classUri, IDictionary parameters)
        {
            // Performs the same lookup, formatting and hand-off as InvokeLifecycleJob with a
            // dictionary; CreateRebootJob reaches the software installation service through it.
            DCIM_LifecycleJob lifecycleJob = null;

            try
            {
                string errorString;
                string namespaceUri;
                string instanceUri;

                bool success = GetServiceInstanceInfo(classUri, out namespaceUri, out instanceUri, out errorString);

                if (success && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(errorString))
                {
                    string xml = FormatInputParameters(methodName, namespaceUri, parameters);

                    lifecycleJob = InvokeLifecycleJob(methodName, instanceUri, xml);
                }
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message + ex.StackTrace;
            }

            return lifecycleJob;
        }

        /// <summary>
        /// Invokes a method and then checks the job status.
        /// </summary>
        /// <param name="methodName">method name of the remote service</param>
        /// <param name="instanceUri">URI for the class that has the instance of Method (such as DCIM_LifecycleJob URI)</param>
        /// <param name="xml">xml parameters for the method</param>
        /// <returns>the created job on success else null</returns>
        public DCIM_LifecycleJob InvokeLifecycleJob(string methodName, string instanceUri, string xml)
        {
            // Invokes and, when the response holds a single ReturnValue of 0 or 4096, fetches the
            // referenced job through CheckJobStatus. Every other outcome returns null. An empty
            // instanceUri or methodName returns null without a remote call, which is how
            // InstallFromUri ends when its service lookup failed.
            DCIM_LifecycleJob lifecycleJob = null;
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::InvokeLifecycleJob() -  -  Instance Uri:" + instanceUri);
            string statusCode = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(methodName))
                {
                    XmlDocument response = invoke(objSession, instanceUri, methodName, xml);

                    // invoke returns null on empty or failed responses, and the null test comes
                    // first so IsXmlStatusSuccessful never receives null here.
                    if ((response != null) && IsXmlStatusSuccessful(response, out statusCode))
                    {
                        // Both accepted codes lead to CheckJobStatus; they differ only in what is
                        // logged.
                        if (statusCode == "0")
                        {
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::InvokeLifecycleJob() - Job Completed Successfully");
                            lifecycleJob = CheckJobStatus(response);
                        }
                        else if (statusCode == "4096")
                        {
                            //Check Status of Job
                            lifecycleJob = CheckJobStatus(response);
                            
                            if (lifecycleJob != null)
                            {
                                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::InvokeLifecycleJob() - Job status:" + lifecycleJob.JobStatus);
                            }
                            else
                            {
                                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + methodName + "Job failed. Null response from job status.");
                            }
                        }
                        else if (lifecycleJob == null)
                        {
                                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::InvokeLifecycleJob() - Job Failed. Job Status:lifecycleJob is null");
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::InvokeLifecycleJob() - Job Failed. Job Status:" + lifecycleJob.JobStatus);
                        }
                    }
                    else
                    {
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::InvokeLifecycleJob() - Job Failed.");
                    }
                }
            }
            catch (Exception ex)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::InvokeLifecycleJob() - An Exception Occurred." + ex.Message);
            }

            return lifecycleJob;
        }

        /// <summary>
        /// Get Data from the CIM_OSDServices
        /// </summary>
        /// <param name="strOSDClassURI">Class for which we need to enumerate instances</param>
        /// <param name="namespaceuri">namespace corresponding to the specified class</param>
        /// <param name="instanceuri">Uri of the instance</param>
        /// <param name="errorString">Error if Applicable</param>
        /// <returns>true if the instance was found</returns>
        public bool getFWServiceInstanceInfo(string strOSDClassURI, out string namespaceuri, out string instanceuri, out string errorString)
        {
            // Like GetServiceInstanceInfo but enumerates endpoint references only and redirects
            // the result to the job service: the first instance's selector string is appended to
            // the DCIM_JobService class URI, and namespaceuri is that class URI. The converted URI
            // is also kept in osdInstanceURI.
            bool instanceUriFound = false;
            errorString = string.Empty;

            namespaceuri = string.Empty;
            instanceuri = string.Empty;

            try
            {
                // Only endpoint references are requested here, which is enough because just the
                // selectors are used.
                IWSManEnumerator objResponse = (IWSManEnumerator)objSession.Enumerate(strOSDClassURI, string.Empty, string.Empty, this.objWsman.EnumerationFlagReturnEPR());

                if (objResponse != null)
                {
                    XmlDocument[] oResult = GetResponseItems(objResponse);

                    if ((oResult != null) && (oResult.Length > 0))
                    {
                        osdInstanceURI = convertSelectorsToURI(oResult[0].SelectSingleNode("//wsa:EndpointReference", CreateNsMgr(oResult[0].DocumentElement)));

                        if (string.IsNullOrEmpty(osdInstanceURI))
                        {
                            errorString = "OSD Instance URI is NULL or empty";
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getFWServiceInstanceInfo() - " + errorString);
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getFWServiceInstanceInfo() - OSD URI: " + osdInstanceURI);

                            //some hack as the response return some unsolicited url
                            string selectorString = osdInstanceURI.Substring(osdInstanceURI.IndexOf('?'));
                            // Substring from IndexOf('?') keeps the question mark and all
                            // selectors, so an instance URI res?A=1+B=2 becomes the job service
                            // class URI followed by ?A=1+B=2. A URI without a question mark makes
                            // IndexOf return -1 and Substring throw, reported through errorString
                            // by the catch.
                            instanceuri = WSMANConsts.baseuri + "root/dcim/DCIM_JobService" + selectorString;

                            XmlNode[] nodeList = new XmlNode[oResult.Length];
                            if (nodeList.Length > 0)
                            {
                                int counter = 0;
                                foreach (XmlDocument document in oResult)
                                {
                                    nodeList[counter++] = document.DocumentElement;
                                }

                                //Some hack as the response returns some unsolicited Url's
                                namespaceuri = WSMANConsts.baseuri + "root/dcim/DCIM_JobService";
                                // namespaceuri is fixed to the job service class URI instead of a
                                // namespace read from the enumerated documents.
                                instanceUriFound = true;
                            }
                            else
                            {
                                errorString = "Unable to parse responses for OSD NS uri";
                                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getFWServiceInstanceInfo():" + errorString);
                            }
                        }
                    }
                }
                else
                {
                    errorString = "Unable to enumerate instances of FW Installed service";
                }
            }
            catch (Exception e)
            {
                errorString = e.Message + e.StackTrace;
                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getFWServiceInstanceInfo():" + errorString);
            }

            return instanceUriFound;
        }

        /// <summary>
        /// Invokes a method, formats the input based on the return values provided in the parameter
        /// </summary>
        /// <param name="methodName">method name of the remote service</param>
        /// <param name="classUri">URI for the class that has the instance of Method (such as DCIM_LifecycleJob URI)</param>
        /// <param name="parameters">method parameters as an arraylist corresponding to each method parameter</param>
        /// <returns>true if successful</returns>
        public bool InvokeMethod(string methodName, string classUri, ArrayList parameters)
        {
            // Resolves the target through getFWServiceInstanceInfo, so the method is invoked on
            // the job service instance whatever class classUri names, then formats the
            // string-array parameters, invokes and checks ReturnValue.
            bool success = false;
            try
            {
                string errorString = string.Empty;
                string namespaceUri = string.Empty;
                string instanceUri = string.Empty;
                string statusCode = string.Empty;

                bool instanceUriFound = getFWServiceInstanceInfo(classUri, out namespaceUri, out instanceUri, out errorString);

                if (instanceUriFound && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(errorString))
                {
                    // Except for DeleteJobQueue, the CreationClassName=DCIM_JobService and
                    // Name=JobService selectors trade places through a temporary token:
                    // ?CreationClassName=DCIM_JobService+Name=JobService becomes
                    // ?Name=JobService+CreationClassName=DCIM_JobService. Two direct replacements
                    // would leave both with the same text, hence three steps.
                    if (instanceUri.Contains("JobService") && !methodName.Contains(WSMethods.DeleteJobQueue))
                    {
                        instanceUri = instanceUri.Replace("Name=JobService", "CreationClassName=DCIM_Temp");
                        instanceUri = instanceUri.Replace("CreationClassName=DCIM_JobService", "Name=JobService");
                        instanceUri = instanceUri.Replace("CreationClassName=DCIM_Temp", "CreationClassName=DCIM_JobService");
                    }
                    string xml = FormatInputParameters(methodName, namespaceUri, parameters);
                    XmlDocument xDocumentResponseXml = invoke(objSession, instanceUri, methodName, xml);
                    // A null response from invoke makes IsXmlStatusSuccessful throw; the catch
                    // then records the exception and returns false.
                    success = IsXmlStatusSuccessful(xDocumentResponseXml, out statusCode);
                }
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message + ex.StackTrace;
                return false;
            }

            return success;
        }

        /// <summary>
        /// Invokes a method, formats the input based on the return values provided in the parameter
        /// </summary>
        /// <param name="methodName">method name of the remote service</param>
        /// <param name="classUri">URI for the class that has the instance of Method (such as DCIM_LifecycleJob URI)</param>
        /// <param name="parameters">method parameters as key value pairs</param>
        /// <returns>true if successful</returns>
        public bool InvokeMethod(string methodName, string classUri, IDictionary parameters)
        {
            // _exeStatus is cleared first and doubles as the return value, so Status afterward
            // matches this call's outcome.
            this._exeStatus = false;
            try
            {
                string errorString = string.Empty;
                string namespaceUri = string.Empty;
                string instanceUri = string.Empty;
                string statusCode = string.Empty;

                bool success = this.GetServiceInstanceInfo(classUri, out namespaceUri, out instanceUri, out errorString);

                if (success && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(errorString))
                {
                    string xml = FormatInputParameters(methodName, namespaceUri, parameters);
                    XmlDocument xDocumentResponse = invoke(objSession, instanceUri, methodName, xml);
                    // Success here accepts ReturnValue 0 or 4096; the status code itself is
                    // discarded.
                    this._exeStatus = IsXmlStatusSuccessful(xDocumentResponse, out statusCode);
                }
            }
            catch (Exception ex)
            {
                _exeStatusMesg = ex.Message + ex.StackTrace;
            }

            return this._exeStatus;
        }

        /// <summary>
        /// Invokes a method, formats the input based on the return values provided in the parameter on Raid view
        /// </summary>
        /// <param name="methodName">method name of the remote service</param>
        /// <param name="parameters">parameters that is required for the specified method</param>
        /// <returns>true if successful else false</returns>
        public bool InvokeMethodRaid(string methodName, IDictionary parameters)
        {
            // Always targets the RAID service class. Success requires ReturnValue "0" only, unlike
            // InvokeMethod, which also accepts 4096; on failure the response's MessageID replaces
            // the contents of _exeStatusMesg.
            string classUri = WSMANConsts.baseuri + "root/dcim/DCIM_RAIDService";

            _exeStatus = false;

            try
            {
                string errorString = string.Empty;
                string namespaceUri = string.Empty;
                string instanceUri = string.Empty;
                string errString = string.Empty;

                bool success = this.GetServiceInstanceInfo(classUri, out namespaceUri, out instanceUri, out errorString);

                if (success && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(errorString))
                {
                    string xml = FormatInputParameters(methodName, namespaceUri, parameters);

                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeMethodRaid: Input parameter details: \r\n" + xml);

                    XmlDocument xDocumentResponse = invoke(objSession, instanceUri, methodName, xml);

                    // A null response is handled by IsXmlStatusSuccessfulRaid itself, which
                    // returns false with an empty errString.
                    if (IsXmlStatusSuccessfulRaid(xDocumentResponse, out errString))
                    {
                        _exeStatus = true;
                    }
                    else
                    {
                        _exeStatusMesg = errString;
                    }
                }
            }
            catch (Exception ex)
            {
                _exeStatusMesg = ex.Message;
            }
            return _exeStatus;
        }

        /// <summary>
        /// Invokes a method, formats the input based on the return values provided in the parameter Raid view
        /// </summary>
        /// <param name="methodName">method name of the remote service</param>
        /// <param name="parameters">parameters</param>
        /// <returns>true if successful</returns>
        public bool InvokeMethodRaid(string methodName, ArrayList parameters)
        {
            // Same flow as the dictionary form, but parameters use the string-array layout of the
            // ArrayList FormatInputParameters, so names may repeat.
            string classUri = WSMANConsts.baseuri + "root/dcim/DCIM_RAIDService";

            _exeStatus = false;

            try
            {
                string errorString = string.Empty;
                string namespaceUri = string.Empty;
                string instanceUri = string.Empty;
                string errString = string.Empty;

                bool success = this.GetServiceInstanceInfo(classUri, out namespaceUri, out instanceUri, out errorString);

                if (success && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(errorString))
                {
                    string xml = FormatInputParameters(methodName, namespaceUri, parameters);

                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeMethodRaid: Input parameter details: \r\n" + xml);

                    XmlDocument xDocumentResponse = invoke(objSession, instanceUri, methodName, xml);

                    if (IsXmlStatusSuccessfulRaid(xDocumentResponse, out errString))
                    {
                        _exeStatus = true;
                    }
                    else
                    {
                        _exeStatusMesg = errString;
                    }
                }
            }
            catch (Exception ex)
            {
                _exeStatusMesg = ex.Message;
            }
            return _exeStatus;
        }

        /// <summary>
        /// Invokes a method and checks the return xml
        /// </summary>
        /// <param name="instanceUri">Instance URI of the class</param>
        /// <param name="method">Name of the method to be invoked</param>
        /// <param name="xml">Input to the method specified in the xml format</param>
        /// <returns>true if successful</returns>
        public bool InvokeMethod(string instanceUri, string method, string xml)
        {
            // Skips service lookup: instanceUri must already carry its selectors and xml must be
            // complete method input. A null response short-circuits to false before the status
            // check.
            string statusCode;
            XmlDocument xDocumentResponse = invoke(objSession, instanceUri, method, xml);
            return (xDocumentResponse != null) && IsXmlStatusSuccessful(xDocumentResponse, out statusCode);
        }

        /// <summary>
        /// Invokes a method on dcim system with given power state.
        /// </summary>
        /// <param name="powerState">The required powerState during the iteration of the sequence.</param>
        /// <returns>true if successful</returns>
        public bool InvokeRequestPowerStateChange(string powerState)
        {
            try
            {
                string xpathDefinedPrefix, xpathPrefix;

                // Sends RequestStateChange to a fixed computer-system instance with powerState
                // inserted unescaped as RequestedState. Returns true only for ReturnValue "0";
                // other codes log MessageID and Message and return false, as do a null response
                // and any exception.
                string nameSpaceURI = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_ComputerSystem?CreationClassName=DCIM_ComputerSystem+Name=srv:system";
                string method = WSMethods.RequestStateChange;

                string xml = string.Format("<p:{0}_INPUT xmlns:p=\"http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/DCIM_ComputerSystem\">" +
                    "<p:RequestedState>{1}</p:RequestedState> </p:{0}_INPUT>", method, powerState);

                XmlDocument xDocumentResponse = invoke(objSession, nameSpaceURI, method, xml);

                if (xDocumentResponse != null)
                {
                    xpathDefinedPrefix = getDefinedNamespace(xDocumentResponse.FirstChild);

                    if (!string.IsNullOrEmpty(xpathDefinedPrefix))
                    {
                        xpathPrefix = "//" + xpathDefinedPrefix + ":";
                    }
                    else
                    {
                        xpathPrefix = WSMANConsts.defaultPrefix;
                    }

                    string returnValue = string.Empty;

                    XPathNavigator navi = xDocumentResponse.CreateNavigator();

                    XsltArgumentList argsList = new XsltArgumentList();
                    argsList.AddParam("charToCount", string.Empty, xDocumentResponse.ToString());

                    CustomContext ctx = new CustomContext(new NameTable(), argsList);

                    ctx.AddNamespace(xpathDefinedPrefix, xDocumentResponse.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));

                    // any invoke method
                    XPathExpression expression = XPathExpression.Compile(xpathPrefix + "ReturnValue");
                    expression.SetContext(ctx);

                    XPathNavigator naviSelected = navi.SelectSingleNode(expression);

                    if (naviSelected != null)
                    {
                        XmlDataDocument retriveDoc = new XmlDataDocument();
                        retriveDoc.XmlResolver = null;
                        retriveDoc.LoadXml(naviSelected.OuterXml);

                        returnValue = retriveDoc.InnerText;

                        // Only the text "0" passes; 4096 and every other code go on to the
                        // diagnostic logging below.
                        if (string.Compare(returnValue, "0", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                        }
                        string messageCode = string.Empty;

                        XPathNavigator navig = xDocumentResponse.CreateNavigator();

                        XsltArgumentList xsLTArgumentList = new XsltArgumentList();
                        xsLTArgumentList.AddParam("charToCount", string.Empty, xDocumentResponse.ToString());

                        CustomContext customContext = new CustomContext(new NameTable(), xsLTArgumentList);

                        customContext.AddNamespace(xpathDefinedPrefix, xDocumentResponse.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));

                        // any invoke method
                        XPathExpression xPathExpression = XPathExpression.Compile(xpathPrefix + "MessageID");
                        xPathExpression.SetContext(customContext);

                        XPathNavigator
                            navigCurrent = navig.SelectSingleNode(xPathExpression);


                        // Message is read only when a MessageID exists; without a MessageID
                        // nothing is logged and the method falls through to false.
                        if (navigCurrent != null)
                        {
                            XPathNavigator faultNavigator = xDocumentResponse.CreateNavigator();

                            XsltArgumentList xsLTFaultArgumentList = new XsltArgumentList();
                            xsLTFaultArgumentList.AddParam("charToCount", string.Empty, xDocumentResponse.ToString());

                            CustomContext customFaultContext = new CustomContext(new NameTable(), xsLTFaultArgumentList);

                            customFaultContext.AddNamespace(xpathDefinedPrefix, xDocumentResponse.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));

                            // any invoke method
                            XPathExpression xPathFaultExpression = XPathExpression.Compile(xpathPrefix + "Message");
                            xPathFaultExpression.SetContext(customFaultContext);

                            XPathNavigator faultSelected = faultNavigator.SelectSingleNode(xPathFaultExpression);

                            XmlDataDocument recheckXmlDataDoc = new XmlDataDocument();
                            recheckXmlDataDoc.XmlResolver = null;
                            recheckXmlDataDoc.LoadXml(navigCurrent.OuterXml);

                            messageCode = recheckXmlDataDoc.InnerText;

                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "InvokeRequestPowerStateChange():: Invoking Power reset failed Details: \r\nMessageID: " +
                                messageCode);

                            if (faultSelected != null)
                            {
                                XmlDataDocument faultXmlDataDoc = new XmlDataDocument();
                                faultXmlDataDoc.XmlResolver = null;
                                faultXmlDataDoc.LoadXml(faultSelected.OuterXml);

                                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "InvokeRequestPowerStateChange():: Message: " + faultXmlDataDoc.InnerText);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "InvokeRequestPowerStateChange():: Exception while invoke: " + exp.Message);
            }
            return false;

        }

        /// <summary>
        /// Gets the registered version for the given register name
        /// </summary>
        /// <param name="registerName">the register name we are looking for</param>
        /// <returns>registered version for the given register name</returns>
        public string GetRegisterNameInstanceID(string registerName)
        {
            // Queries registered profiles whose RegisteredName equals registerName and returns the
            // RegisteredVersion of the first match, or empty when there is none or the enumeration
            // fails.
            string registerVersion = string.Empty;
            const string LC_CLASS_NAME = "DCIM_LCRegisteredProfile";
            string uri = string.Format("{0}{1}?{2}", WSMANConsts.baseuri,LC_CLASS_NAME, WSMANConsts.CIM_NAMESPACE);
            // Backslashes are doubled before quotes are escaped so the backslashes added for
            // quotes are not doubled again; a name a'b becomes a\'b inside the quoted literal. A
            // null name is treated as empty.
            string query = string.Format("Select * from {0} where RegisteredName='{1}'", LC_CLASS_NAME, (registerName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'"));
            // The filtered Enumerate also sets _exeStatus and objEnumResponse as side effects.
            XmlDocument[] result = Enumerate(uri, query);

            if (result != null)
            {
                foreach (XmlDocument document in result)
                {
                    registerVersion = WSSystemView.GetValue("RegisteredVersion", document);
                    // Only the first document is read; the loop with an immediate break is a
                    // guarded way to take element zero.
                    break;
                }
            }

            return registerVersion;
        }

        /// <summary>
        /// Method to check if the register name exists as an instance or not
        /// </summary>
        /// <param name="registerNameValue">
        /// Register name value that needs to be checked
        /// Must be fully exact value with version
        /// </param>
        /// <returns>
        /// true if register name exists
        /// false if register name does not exists
        /// </returns>
        public bool IsRegisterNameExists(string registerNameValue)
        {
            // Enumerates all registered profiles and compares RegisteredName case-insensitively
            // with the exact value, version included, so a different version suffix does not
            // match. A failed enumeration also returns false; Status then shows the failure.
            bool result = false;
            const string LC_CLASS_NAME = "CIM_RegisteredProfile";
            string uri = string.Format("{0}{1}?{2}", WSMANConsts.baseuri, LC_CLASS_NAME, WSMANConsts.CIM_NAMESPACE);
            XmlDocument[] firmwareCompliance = Enumerate(uri);

            if (firmwareCompliance == null)
                return false;

            foreach (XmlDocument document in firmwareCompliance)
            {
                // string.Compare with ignoreCase true uses the current culture, so case
                // differences never block a match.
                if (string.Compare(WSSystemView.GetValue(REGISTER_NAME, document), registerNameValue, true) == 0)
                {
                    result = true;
                    break;
                }
            }

            // Sets every element of the array to null before returning.
            Array.Clear(firmwareCompliance, 0, firmwareCompliance.Length);

            return result;
        }

        /// <summary>
        /// Invoke Method to call InstallFromURI service
        /// </summary>
        /// <param name="DUPPath">Source URI for the DUP</param>
        /// <param name="InstanceID">Instance ID of the Software identity</param>
        /// <returns>ConcreteJob instance if the InstallFromURI Method is invoked and ConcreteJob is instantiated, NULL otherwise</returns>
        public DCIM_LifecycleJob InstallFromUri(string DUPPath, string InstanceID)
        {
            // Resolves the software installation service, builds InstallFromURI input whose Target
            // is an endpoint reference to the software identity with the given InstanceID, and
            // runs it through InvokeLifecycleJob. If the lookup fails, xml and instanceUri stay
            // empty and InvokeLifecycleJob returns null without a remote call.
            DCIM_LifecycleJob lifecycleJob = null;
            string errorString = string.Empty;
            string namespaceUri = string.Empty;
            string instanceUri = string.Empty;

            string xml = string.Empty;

            const string InstallFromURIMethod = "InstallFromURI";
            string UpdateServiceInstance = WSMANConsts.baseuri + "root/dcim/DCIM_SoftwareInstallationService";

            bool success = GetServiceInstanceInfo(UpdateServiceInstance, out namespaceUri, out instanceUri, out errorString);

            if (success && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(InstallFromURIMethod) && string.IsNullOrEmpty(errorString))
            {
                xml = "" +
                    "<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' " +
                    "xmlns:p= '{1}' " +
                    "xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' " +
                    "xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'><p:URI>{2}</p:URI>" +
                    "<p:Target><wsa:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:Address>" +
                    "<wsa:ReferenceParameters>" +
                    "<wsman:ResourceURI>http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SoftwareIdentity</wsman:ResourceURI>" +
                    "<wsman:SelectorSet><wsman:Selector Name=\"InstanceID\">{3}</wsman:Selector></wsman:SelectorSet></wsa:ReferenceParameters>" +
                    "</p:Target></p:{0}_INPUT>";

                // Placeholders are {0} method, {1} service namespace, {2} source URI and {3}
                // InstanceID. DUPPath goes through SecurityElement.Escape, so a&b becomes a&amp;b
                // and angle brackets and quotes become entities as well; InstanceID is inserted as
                // is.
                xml = string.Format(xml, InstallFromURIMethod, namespaceUri, System.Security.SecurityElement.Escape(DUPPath), InstanceID);
            }
            else
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "WsSoftwareUpdate::InstallFromUri() - Incorrect parameters passed.");
            }

            try
            {
                // Runs even after a failed lookup; the empty instanceUri then makes
                // InvokeLifecycleJob return null before any invoke.
                lifecycleJob = InvokeLifecycleJob(InstallFromURIMethod, instanceUri, xml);
            }
            catch (Exception ex)
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "WsSoftwareUpdate::InstallFromUri() - An Exception Occurred." + ex.Message);
                return null;
            }

            return lifecycleJob;
        }

        /// <summary>
        /// Gets the Data Manager status reported by the Lifecycle Controller service.
        /// </summary>
        /// <returns>Data Manager status, empty on failure</returns>
        public string RSStatus
        {
            get
            {
                // Each read of this property performs a service lookup and a remote invoke, so
                // every access costs network round trips; the polling loops below depend on that
                // for fresh values. Returns the Status text when ReturnValue is 0 and empty
                // otherwise.
                string status = string.Empty;
                string namespaceUri = string.Empty;
                string instanceUri = string.Empty;
                string ClassURI = WSMANConsts.baseuri + "root/dcim/DCIM_LCService";
                string errorString = string.Empty;
                string className = string.Format("{0} - {1}(): ", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, System.Reflection.MethodBase.GetCurrentMethod().Name);

                // The lookup's result is not checked; when it fails, instanceUri is empty and the
                // invoke below is still attempted with it.
                GetServiceInstanceInfo(ClassURI, out namespaceUri, out instanceUri, out errorString);

                DCIM_RSStatus dcimRSStatus = null;
                string parameters = "<p:GetRSStatus_INPUT xmlns:p=\"http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_LCService\"></p:GetRSStatus_INPUT>";

                // invoke returns null on an empty or failed response, which the check below turns
                // into an empty status.
                XmlDocument responseXML = invoke(objSession, instanceUri, WSMethods.GetRSStatus, parameters);


                if(responseXML != null && responseXML.InnerXml.Length != 0)
                {
                    try
                    {
                        // The whole response text is deserialized rather than a selected element,
                        // so DCIM_RSStatus has to map the response's root element.
                        StringReader sReader = new StringReader(responseXML.InnerXml);
                        dcimRSStatus = Deserialze<DCIM_RSStatus>(sReader);

                        // A non-zero ReturnValue leaves status empty, which the polling loops log
                        // as an error and retry.
                        if(dcimRSStatus.ReturnValue == 0)
                        {
                            status = dcimRSStatus.Status;
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + className + " - DataManager Status: " + dcimRSStatus.Status);
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + className + " - DataManager ReturnValue: " + dcimRSStatus.ReturnValue);
                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + className + " - DataManager Message: " + dcimRSStatus.Message);
                        }
                    }
                    catch(Exception exp)
                    {
                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + className + " - An Exception Occurred. " + exp.Message, exp);
                        status = string.Empty;
                    }
                }

                return status;
            }
        }

       /// <summary>
        /// Get Data Manager status on iDrac 8
        /// </summary>
        /// <returns>the remote services status</returns>
        public RemoteServiceStatus GetRemoteServicesAPIStatus()
        {         
            // Same pattern as RSStatus for the API status method. NotReady is returned on any
            // failure or non-zero ReturnValue, and the numeric Status is cast to
            // RemoteServiceStatus without range checking.
            RemoteServiceStatus status = RemoteServiceStatus.NotReady;
            string namespaceUri = string.Empty;
            string instanceUri = string.Empty;
            string ClassURI = WSMANConsts.baseuri + "root/dcim/DCIM_LCService";
            string errorString = string.Empty;
            string className = string.Format("{0} - {1}(): ", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, System.Reflection.MethodBase.GetCurrentMethod().Name);

            GetServiceInstanceInfo(ClassURI, out namespaceUri, out instanceUri, out errorString);

            DCIM_RemoteServiceStatus dcimRemoteServiceStatus = null;
            string parameters = "<p:GetRemoteServicesAPIStatus_INPUT xmlns:p=\"http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_LCService\"></p:GetRemoteServicesAPIStatus_INPUT>";

            XmlDocument responseXML = invoke(objSession, instanceUri, WSMethods.GetRemoteServicesAPIStatus, parameters);


            if (responseXML != null && responseXML.InnerXml.Length != 0)
            {
                try
                {
                    StringReader sReader = new StringReader(responseXML.InnerXml);
                    dcimRemoteServiceStatus = Deserialze<DCIM_RemoteServiceStatus>(sReader);

                    if (dcimRemoteServiceStatus.ReturnValue == 0)
                    {
                        // An enum cast accepts any integer, so an unlisted value still becomes a
                        // RemoteServiceStatus that simply equals none of the named members.
                        status = (RemoteServiceStatus)dcimRemoteServiceStatus.Status;
                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + className + " - DataManager GetRemoteServicesAPIStatus Status: " + dcimRemoteServiceStatus.Status);
                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + className + " - DataManager GetRemoteServicesAPIStatus ReturnValue: " + dcimRemoteServiceStatus.ReturnValue);
                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + className + " - DataManager GetRemoteServicesAPIStatus Message: " + dcimRemoteServiceStatus.Message);
                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + className + " - DataManager GetRemoteServicesAPIStatus Status: " + dcimRemoteServiceStatus.LCStatus);
                        
                    }
                }
                catch (Exception exp)
                {
                    DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + className + " - An Exception Occurred. " + exp.Message, exp);
                }
            }

            return status;
        }

        /// <summary>
        /// Checks the DataManager Status and waits until it is ready after reloading.
        /// </summary>
        /// <param name="logPrefix">Prefix for logging.</param>
        public void CheckforDataManagerStatus(string logPrefix)
        {
            // Waits for the status to pass through Reloading and then reach Ready. Both loops
            // share one counter capped at 30 and sleep 30 seconds per pass, about 15 minutes in
            // total; if Reloading appears on the third pass (counter 2), only 28 polls remain for
            // Ready. It returns silently either way, so callers cannot tell a timeout from
            // success.
            bool isReadyStatus = false;
            int counter = 0;
            const int LoopMaxRetryCount = 30;
            const int SleepDurationInMilliSec = 30 * 1000;

            // Overwrites this instance's _logPrefix, so later log lines from the same object carry
            // the new prefix too.
            _logPrefix = logPrefix;

            while (counter < LoopMaxRetryCount)
            {
                string status = RSStatus;
 
                // Exact, case-sensitive match. Until Reloading is seen the outer loop keeps
                // polling, and a Ready seen first does not end the wait.
                if (string.Compare(status, "Reloading", false) == 0)
                {
                    while (counter < LoopMaxRetryCount)
                    {
                        status = RSStatus;
                        // An empty status means the read failed; it is logged and the poll repeats
                        // after the sleep.
                        if (status != string.Empty)
                        {
                            if (string.Compare(status, "Ready", false) == 0)
                            {
                                isReadyStatus = true;
                                break;
                            }
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "Error from LC while getting DataManager Status");
                        }

                        System.Threading.Thread.Sleep(SleepDurationInMilliSec);

                        counter++;
                    }
                }

                // After the inner loop reaches the cap without Ready, the outer loop still sleeps
                // once more before its condition ends it.
                if (isReadyStatus)
                {
                    break;
                }

                System.Threading.Thread.Sleep(SleepDurationInMilliSec);

                counter++;
            }
        }

        /// <summary>
        /// Checks the DataManager Status and waits until it is ready without reloading.
        /// </summary>
        /// <param name="logPrefix">Prefix for logging.</param>
        public void CheckDataManagerStatusForReady(string logPrefix)
        {
            // Polls up to 30 times, 30 seconds apart, returning as soon as the status is exactly
            // Ready; a timeout returns silently after roughly 15 minutes of sleep. An empty
            // status, meaning the read failed, is logged and retried.
            int counter = 0;
            const int LoopMaxRetryCount = 30;
            const int SleepDurationInMilliSec = 30 * 1000;

            _logPrefix = logPrefix;

            while (counter < LoopMaxRetryCount)
            {
                string status = RSStatus;
                if (status != string.Empty)
                {
                    if (string.Compare(status, "Ready", false) == 0)
                    {
                        return;
                    }
                }
                else
                {
                    DLCUtilLogger.Instance.WriteServerError(string.Empty, logPrefix + "Error from LC while getting DataManager Status");
                }

                System.Threading.Thread.Sleep(SleepDurationInMilliSec);

                counter++;
            }
        }

        /// <summary>
        /// Checks the DataManager Status and waits until it is ready without reloading on iDrac8
        /// </summary>
        /// <param name="logPrefix">Prefix for logging.</param>
        public void CheckDataManagerStatusForReadyOn12G(string logPrefix)
        {
            // Same bounded polling as CheckDataManagerStatusForReady, but on the API status
            // enumeration: 30 polls 30 seconds apart, returning as soon as the value is Ready and
            // logging every other value, including the NotReady reported for failures.
            int counter = 0;
            const int LoopMaxRetryCount = 30;
            const int SleepDurationInMilliSec = 30 * 1000;

            _logPrefix = logPrefix;

            while (counter < LoopMaxRetryCount)
            {
                RemoteServiceStatus status = GetRemoteServicesAPIStatus();
                if (status == RemoteServiceStatus.Ready)
                {
                    return;
                }
                else
                {
                    DLCUtilLogger.Instance.WriteServerError(string.Empty, logPrefix + "CheckDataManagerStatusForReadyOn12G DataManager Status" + status.ToString());
                }
                System.Threading.Thread.Sleep(SleepDurationInMilliSec);
                counter++;
            }
        }
        /// <summary>
        /// Creates RebootJob
        /// </summary>
        /// <returns>returns the lifecycleJob as DCIM_LifecycleJob type</returns>
        public DCIM_LifecycleJob CreateRebootJob()
        {
            // Creates a reboot job on the software installation service with RebootJobType 1.
            // Failure yields null; the reason reaches StatusMessage only when an exception
            // surfaced.
            DCIM_LifecycleJob lifecycleJob = null;
            string rebootJobClassUri = WSMANConsts.baseuri + "root/dcim/DCIM_SoftwareInstallationService";
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add(WSMANConsts.RebootJobType, 1.ToString());

            try
            {
                // WSMANConsts.timeInterval is passed as the query interval argument of
                // InvokeRebootJob.
                lifecycleJob = InvokeRebootJob(WSMANConsts.timeInterval, WSMethods.CreatRebootMethod, rebootJobClassUri, parameters);
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message + ex.StackTrace;
            }

            return lifecycleJob;
        }

        /// <summary>
        /// schedules all the jobs based on the timeintervals and scheduled starttime .
        /// </summary>
        /// <param name="JobIDsList">list of jobs </param>
        /// <param name="RebootID">the reboot jobid</param>
        /// <returns>returns true if successful</returns>
        public bool ScheduleJobs(IList<DCIM_LifecycleJob> JobIDsList, string RebootID)
        {
            // Queues the given jobs followed by the reboot job through SetupJobQueue on the job
            // service, starting now and expiring at midnight WSMANConsts.noOfDays days ahead. A
            // null JobIDsList throws at this first log line, outside the try.
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "ScheduleJobs() - Scheduling job count: " + JobIDsList.Count);

            bool processed = false;
            // DateTime.Today is local midnight, so the formatted limit is fourteen digits whose
            // time part is always 000000.
            DateTime timeout = DateTime.Today.AddDays(WSMANConsts.noOfDays);
            string timeoutFormatted = timeout.ToString("yyyyMMddHHmmss");

            string JobManagementClassUri = WSMANConsts.baseuri + "root/dcim/DCIM_JobService";

            ArrayList parameters = new ArrayList();
            try
            {
                foreach (DCIM_LifecycleJob job in JobIDsList)
                {
                    // JobArray repeats once per job, which is why an ArrayList rather than a
                    // dictionary carries the parameters; order follows the list.
                    parameters.Add(new string[2] { WSMANConsts.JobArray, job.InstanceID });
                }

                //Because Reboot should be the last job in a batch
                parameters.Add(new string[2] { WSMANConsts.JobArray, RebootID });

                // Start and until values follow the jobs in the parameter list, so the input XML
                // lists them after all JobArray elements.
                parameters.Add(new string[2] { WSMANConsts.StartTimeInterval, WSMANConsts.TIME_NOW });

                parameters.Add(new string[2] { WSMANConsts.UntilTime, timeoutFormatted });

                // The ArrayList InvokeMethod applies its job-service selector reordering unless
                // the method name contains DeleteJobQueue.
                processed = InvokeMethod(WSMethods.SetupJobQueue, JobManagementClassUri, parameters);
            }
            catch (Exception ex)
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "SetupJobQueue() - An Exception Occurred." + ex.Message);
            }
            return processed;
        }

        /// <summary>
        /// schedules all the jobs based on the timeintervals and scheduled starttime.
        /// </summary>
        /// <param name="JobIDsList">list of jobs </param>
        /// <returns>returns true if successful</returns>
        public bool ScheduleJobsWithoutRebootJob(IList<DCIM_LifecycleJob> JobIDsList)
        {
            // Same as ScheduleJobs without a trailing reboot entry; the list is logged before the
            // try, so a null list throws to the caller.
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "ScheduleJobs() - Scheduling job count: " + JobIDsList.Count);

            bool processed = false;
            DateTime timeout = DateTime.Today.AddDays(WSMANConsts.noOfDays);
            string timeoutFormatted = timeout.ToString("yyyyMMddHHmmss");

            string JobManagementClassUri = WSMANConsts.baseuri + "root/dcim/DCIM_JobService";

            ArrayList parameters = new ArrayList();
            try
            {
                foreach (DCIM_LifecycleJob job in JobIDsList)
                {
                    parameters.Add(new string[2] { WSMANConsts.JobArray, job.InstanceID });
                }

                parameters.Add(new string[2] { WSMANConsts.StartTimeInterval, WSMANConsts.TIME_NOW });

                parameters.Add(new string[2] { WSMANConsts.UntilTime, timeoutFormatted });

                processed = InvokeMethod(WSMethods.SetupJobQueue, JobManagementClassUri, parameters);
            }
            catch (Exception ex)
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "SetupJobQueue() - An Exception Occurred." + ex.Message);
            }
            return processed;
        }

        /// <summary>
        /// Method to query for a FW
        /// </summary>
        /// <param name="jobID">job ID as a string</param>
        /// <returns>returns the LifecycleJob on success</returns>
        public DCIM_LifecycleJob QueryAJob(string jobID)
        {
            // Retries QueryFWJob until a job comes back, at most WSMANConsts.maxRetry attempts
            // with a 10-second sleep after each null result; the last failed attempt also sleeps
            // before the loop ends.
            bool hasError = true;
            int errorCount = 0;

            DCIM_LifecycleJob lifeCycleJob = null;

            while ((hasError) && (errorCount < WSMANConsts.maxRetry))
            {
                lifeCycleJob = QueryFWJob(jobID);

                if (lifeCycleJob == null)
                {
                    System.Threading.Thread.Sleep(10000);
                    hasError = true;
                }
                else
                {
                    hasError = false;
                    break;
                }

                errorCount++;
            }

            return lifeCycleJob;
        }

        /// <summary>
        /// Invokes a Method on targeted device with reboot capability
        /// </summary>
        /// <param name="wsmanClass">wsman class in which the method is located</param>
        /// <param name="targetDevice">target device path for invoking method</param>
        /// <param name="systemServiceBusy">system service busy code</param>
        /// <returns>returns the job on success else null</returns>
        public DCIM_LifecycleJob InvokeRebootJobForHardwareConfig(string wsmanClass, string targetDevice, string systemServiceBusy)
        {
            // Defaults rebootRequired to true, scheduling the job to start now with a reboot.
            return InvokeRebootJobForHardwareConfig(wsmanClass, targetDevice, systemServiceBusy, true);
        }

        /// <summary>
        /// Invokes a Method on targeted device, optionally with reboot
        /// </summary>
        /// <param name="wsmanClass">wsman class in which the method is located</param>
        /// <param name="targetDevice">target device path for invoking method</param>
        /// <param name="systemServiceBusy">system service busy code</param>
        /// <param name="rebootRequired">whether the job is scheduled now with a reboot</param>
        /// <returns>returns the job on success else null</returns>
        public DCIM_LifecycleJob InvokeRebootJobForHardwareConfig(string wsmanClass, string targetDevice, string systemServiceBusy, bool rebootRequired)
        {
            // Creates a targeted job on the named class's service with Target set to targetDevice;
            // when rebootRequired it also starts now with reboot type 1. If the first attempt
            // fails with a MessageID equal to systemServiceBusy, it retries up to 15 more times a
            // minute apart, about 15 minutes at most.
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeRebootJobForHardwareConfig:: Entering the method");
            const int rebootJobType = 1;
            DCIM_LifecycleJob lifecycleJob = null;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // wsmanClass is appended under root/dcim, so it must be a bare class name such as a
            // service class, not a full URI.
            string classUri = WSMANConsts.baseuri + "root/dcim/" + wsmanClass;

            try
            {
                string errorString;
                string namespaceUri;
                string instanceUri;
                string statusCode = string.Empty;
                bool success = GetServiceInstanceInfo(classUri, out namespaceUri, out instanceUri, out errorString);

                if (success && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(WSMethods.CreatTargetRebootMethod) && string.IsNullOrEmpty(errorString))
                {
                    // Target is always sent; the scheduling and reboot parameters are added only
                    // when a reboot is wanted, leaving the job unscheduled otherwise.
                    parameters.Add("Target", targetDevice);
                    if (rebootRequired == true)
                    {
                        parameters.Add("ScheduledStartTime", WSMANConsts.TIME_NOW);
                        parameters.Add(WSMANConsts.RebootJobType, rebootJobType.ToString());
                    }

                    var formattedParameters = FormatInputParameters(WSMethods.CreatTargetRebootMethod, namespaceUri, parameters);
                    lifecycleJob = InvokeRebootJobMethod(WSMethods.CreatTargetRebootMethod, instanceUri, formattedParameters, out statusCode);
                    // statusCode holds the MessageID from the failed response, so
                    // systemServiceBusy must be a MessageID string; the comparison is
                    // case-sensitive.
                    if (lifecycleJob == null && string.Compare(statusCode, systemServiceBusy) == 0)
                    {
                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "InvokeRebootJobForHardwareConfig:: Retrying as the system services is currently in use");
                        const int maxRetryCount = 15;
                        int i = 0;
                        while (i < maxRetryCount)
                        {
                            Thread.Sleep(60000);
                            // The same formatted input is resent each time; statusCode is
                            // refreshed by every attempt, so the retry log shows the latest
                            // MessageID.
                            lifecycleJob = InvokeRebootJobMethod(WSMethods.CreatTargetRebootMethod, instanceUri, formattedParameters, out statusCode);
                            if (lifecycleJob != null)
                            {
                                _exeStatusMesg = "Successfully created a Reboot job";
                                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + _exeStatusMesg);
                                break;
                            }
                            i++;
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeRebootJobForHardwareConfig:: Status after retry is " + statusCode);
                        }
                    }

                    // Reached both after a non-busy failure and after all retries are exhausted;
                    // both leave the same message in StatusMessage.
                    if (lifecycleJob == null)
                    {
                        _exeStatusMesg = "Failed to create a Reboot job";
                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + _exeStatusMesg);
                    }
                }
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message;
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "InvokeRebootJobForHardwareConfig:: Exception in the method", ex);
            }

            return lifecycleJob;
        }

        /// <summary>
        /// Invokes Reboot specific job method returns job on success.
        /// </summary>
        public DCIM_LifecycleJob InvokeRebootJobMethod(string methodName, string instanceUri, string formattedInputParameters, out string statusCode)
        {
            // Treats only ReturnValue 4096 as success and then fetches the job through
            // CheckJobStatus. Any other value, including 0, returns null and sets statusCode to
            // the response's MessageID when one exists, otherwise leaves it empty.
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeRebootJobMethod:: Entering the method");
            statusCode = string.Empty;
            DCIM_LifecycleJob lifecycleJob = null;
            try
            {
                XmlDocument response = invoke(objSession, instanceUri, methodName, formattedInputParameters);

                if (response != null)
                {
                    string xpathDefinedPrefix = getDefinedNamespace(response.FirstChild);
                    string xpathPrefix;

                    if (!string.IsNullOrEmpty(xpathDefinedPrefix))
                    {
                        xpathPrefix = "//" + xpathDefinedPrefix + ":";
                    }
                    else
                    {
                        xpathPrefix = WSMANConsts.defaultPrefix;
                    }

                    XPathNavigator navi = response.CreateNavigator();

                    XsltArgumentList argsList = new XsltArgumentList();
                    argsList.AddParam("charToCount", string.Empty, response.ToString());

                    CustomContext ctx = new CustomContext(new NameTable(), argsList);

                    ctx.AddNamespace(xpathDefinedPrefix, response.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));

                    // any invoke method
                    XPathExpression expression = XPathExpression.Compile(xpathPrefix + "ReturnValue");
                    expression.SetContext(ctx);

                    XPathNavigator naviSelected = navi.SelectSingleNode(expression);
                    string returnValue = string.Empty;
                    // A missing ReturnValue leaves returnValue empty, which takes the failure
                    // branch.
                    if (naviSelected != null)
                    {
                        XmlDataDocument doc = new XmlDataDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(naviSelected.OuterXml);
                        returnValue = doc.InnerText;
                    }

                    //returnValue: 4096- Job created but needs reboot to complete the job.
                    if (string.Compare(returnValue, "4096") == 0)
                    {
                        //Check Status of Job
                        lifecycleJob = CheckJobStatus(response);
                        
                        if (lifecycleJob != null)
                        {
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeRebootJobMethod()::Job status:" + lifecycleJob.JobStatus);
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + methodName + "Job failed. Null response from job status.");
                        }
                    }
                    else
                    {
                        XPathNavigator navig = response.CreateNavigator();

                        XsltArgumentList xsLTArgumentList = new XsltArgumentList();
                        xsLTArgumentList.AddParam("charToCount", string.Empty, response.ToString());

                        CustomContext customContext = new CustomContext(new NameTable(), xsLTArgumentList);

                        customContext.AddNamespace(xpathDefinedPrefix, response.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));

                        // any invoke method
                        XPathExpression xPathExpression = XPathExpression.Compile(xpathPrefix + "MessageID");
                        xPathExpression.SetContext(customContext);

                        XPathNavigator
                            navigCurrent = navig.SelectSingleNode(xPathExpression);


                        // Without a MessageID, statusCode stays empty and nothing more is logged,
                        // so busy-retry logic in the caller does not trigger.
                        if (navigCurrent != null)
                        {
                            XPathNavigator faultNavigator = response.CreateNavigator();

                            XsltArgumentList xsLTFaultArgumentList = new XsltArgumentList();
                            xsLTFaultArgumentList.AddParam("charToCount", string.Empty, response.ToString());

                            CustomContext customFaultContext = new CustomContext(new NameTable(), xsLTFaultArgumentList);

                            customFaultContext.AddNamespace(xpathDefinedPrefix, response.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));

                            // any invoke method
                            XPathExpression xPathFaultExpression = XPathExpression.Compile(xpathPrefix + "Message");
                            xPathFaultExpression.SetContext(customFaultContext);

                            XPathNavigator faultSelected = faultNavigator.SelectSingleNode(xPathFaultExpression);

                            XmlDataDocument recheckXmlDataDoc = new XmlDataDocument();
                            recheckXmlDataDoc.XmlResolver = null;
                            recheckXmlDataDoc.LoadXml(navigCurrent.OuterXml);

                            statusCode = recheckXmlDataDoc.InnerText;

                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "InvokeRebootJobMethod():: Invoking job failed Details: \r\nMessageID: " +
                                statusCode);

                            if (faultSelected != null)
                            {
                                XmlDataDocument faultXmlDataDoc = new XmlDataDocument();
                                faultXmlDataDoc.XmlResolver = null;
                                faultXmlDataDoc.LoadXml(faultSelected.OuterXml);

                                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "InvokeRebootJobMethod():: Message: " + faultXmlDataDoc.InnerText);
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
            return lifecycleJob;

        }

        /// <summary>
        /// Invokes Lc-Service specific job method returns job on success.
        /// </summary>
        public DCIM_LifecycleJob InvokeConfigJobMethod(string methodName, string instanceUri, string formattedInputParameters, out string statusCode)
        {
            // Same as InvokeRebootJobMethod except ReturnValue 0 also counts as success; both 0
            // and 4096 lead to CheckJobStatus.
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeConfigJobMethod:: Entering the method");
            statusCode = string.Empty;
            DCIM_LifecycleJob lifecycleJob = null;
            try
            {
                XmlDocument response = invoke(objSession, instanceUri, methodName, formattedInputParameters);

                if (response != null)
                {
                    string xpathDefinedPrefix = getDefinedNamespace(response.FirstChild);
                    string xpathPrefix;

                    if (!string.IsNullOrEmpty(xpathDefinedPrefix))
                    {
                        xpathPrefix = "//" + xpathDefinedPrefix + ":";
                    }
                    else
                    {
                        xpathPrefix = WSMANConsts.defaultPrefix;
                    }

                    XPathNavigator navi = response.CreateNavigator();

                    XsltArgumentList argsList = new XsltArgumentList();
                    argsList.AddParam("charToCount", string.Empty, response.ToString());

                    CustomContext ctx = new CustomContext(new NameTable(), argsList);

                    ctx.AddNamespace(xpathDefinedPrefix, response.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));

                    // any invoke method
                    XPathExpression expression = XPathExpression.Compile(xpathPrefix + "ReturnValue");
                    expression.SetContext(ctx);

                    XPathNavigator naviSelected = navi.SelectSingleNode(expression);
                    string returnValue = string.Empty;
                    if (naviSelected != null)
                    {
                        XmlDataDocument doc = new XmlDataDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(naviSelected.OuterXml);
                        returnValue = doc.InnerText;
                    }

                    //returnValue: 0-Job successfully created, 4096- Job created but needs reboot to complete the job.
                    if (string.Compare(returnValue, "0") == 0 || string.Compare(returnValue, "4096") == 0)
                    {
                        //Check Status of Job
                        lifecycleJob = CheckJobStatus(response);
                        
                        if (lifecycleJob != null)
                        {
                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeConfigJobMethod()::Job status:" + lifecycleJob.JobStatus);
                        }
                        else
                        {
                            DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + methodName + "Job failed. Null response from job status.");
                        }
                    }
                    else
                    {
                        XPathNavigator navig = response.CreateNavigator();

                        XsltArgumentList xsLTArgumentList = new XsltArgumentList();
                        xsLTArgumentList.AddParam("charToCount", string.Empty, response.ToString());

                        CustomContext customContext = new CustomContext(new NameTable(), xsLTArgumentList);

                        customContext.AddNamespace(xpathDefinedPrefix, response.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));

                        // any invoke method
                        XPathExpression xPathExpression = XPathExpression.Compile(xpathPrefix + "MessageID");
                        xPathExpression.SetContext(customContext);

                        XPathNavigator
                            navigCurrent = navig.SelectSingleNode(xPathExpression);

                        if (navigCurrent != null)
                        {
                            XPathNavigator faultNavigator = response.CreateNavigator();

                            XsltArgumentList xsLTFaultArgumentList = new XsltArgumentList();
                            xsLTFaultArgumentList.AddParam("charToCount", string.Empty, response.ToString());

                            CustomContext customFaultContext = new CustomContext(new NameTable(), xsLTFaultArgumentList);

                            customFaultContext.AddNamespace(xpathDefinedPrefix, response.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));

                            // any invoke method
                            XPathExpression xPathFaultExpression = XPathExpression.Compile(xpathPrefix + "Message");
                            xPathFaultExpression.SetContext(customFaultContext);

                            XPathNavigator faultSelected = faultNavigator.SelectSingleNode(xPathFaultExpression);

                            XmlDataDocument recheckXmlDataDoc = new XmlDataDocument();
                            recheckXmlDataDoc.XmlResolver = null;
                            recheckXmlDataDoc.LoadXml(navigCurrent.OuterXml);

                            statusCode = recheckXmlDataDoc.InnerText;

                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "InvokeConfigJobMethod():: Invoking job failed Details: \r\nMessageID: " +
                                statusCode);

                            if (faultSelected != null)
                            {
                                XmlDataDocument faultXmlDataDoc = new XmlDataDocument();
                                faultXmlDataDoc.XmlResolver = null;
                                faultXmlDataDoc.LoadXml(faultSelected.OuterXml);

                                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "InvokeConfigJobMethod():: Message: " + faultXmlDataDoc.InnerText);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "InvokeConfigJobMethod()::Exception in invoking RebootJob", ex);
                _exeStatus = false;
                _exeStatusMesg = ex.Message;
            }
            return lifecycleJob;

        }

        /// <summary>
        /// Creates Raid Config job
        /// </summary>
        /// <returns>returns the lifecycleJob as DCIM_LifecycleJob</returns>
        public DCIM_LifecycleJob InvokeCreateConfigJob()
        {
            // The service lookup supplies the namespace for the input XML and gates the call, but
            // the invoke goes to the fixed LC service instance URI built below rather than to the
            // looked-up instanceUri. Parameters ask for an immediate start with RebootIfRequired
            // false.
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "InvokeCreateConfigJob:: Entering the method");
            DCIM_LifecycleJob lifecycleJob = null;
            string classUri = WSMANConsts.baseuri + "root/dcim/DCIM_LCService";

            try
            {
                string errorString;
                string namespaceUri;
                string instanceUri;
                string statusCode = string.Empty;
                bool success = GetServiceInstanceInfo(classUri, out namespaceUri, out instanceUri, out errorString);

                if (success && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(WSMethods.CreateConfigJobMethod) && string.IsNullOrEmpty(errorString))
                {
                    //Creating System Config job
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("ScheduledStartTime", WSMANConsts.TIME_NOW);
                    parameters.Add("RebootIfRequired", "false");
                    var formattedParameters = FormatInputParameters(WSMethods.CreateConfigJobMethod, namespaceUri, parameters);
                    // Hard-coded selectors identify the service instance; changes to the service's
                    // key properties must be mirrored here.
                    string invokerUri = WSMANConsts.baseuri + "root/dcim/DCIM_LCService" + "?SystemCreationClassName=DCIM_ComputerSystem+CreationClassName=DCIM_LCService+SystemName=DCIM:ComputerSystem+Name=DCIM:LCService";
                    lifecycleJob = InvokeConfigJobMethod(WSMethods.CreateConfigJobMethod, invokerUri, formattedParameters, out statusCode);
                    // statusCode is not examined; any failure, busy or not, ends with the same
                    // message.
                    if (lifecycleJob == null)
                    {
                        _exeStatusMesg = "Failed to create a Config job";
                        DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + _exeStatusMesg);
                    }
                }
            }
            catch (Exception ex)
            {
                _exeStatus = false;
                _exeStatusMesg = ex.Message;
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "InvokeCreateConfigJob:: Exception in the method", ex);
            }

            return lifecycleJob;
        }

        /// <summary>
        /// Method to Query for job based on id
        /// </summary>
        /// <param name="jobID">job ID as a string</param>
        /// <returns>returns the LifecycleJob on success</returns>
        public DCIM_LifecycleJob QueryJobStatusUsingJobID(string jobID)
        {
            // Gets the job by InstanceID under a base URI constant and deserializes the raw text
            // with the StringReader overload, unlike QueryFWJob. Returns null on an empty response
            // or any exception.
            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::QueryJobStatusUsingJobID() Querying for the JOB with ID:" + jobID);
            DCIM_LifecycleJob lifeCycleJob = null;

            string resourceURI = WSMANConsts.osdsvcdellbaseuri + "DCIM_LifecycleJob?InstanceID=" + jobID + "+__cimnamespace=root/dcim";
            try
            {
                string Response = objSession.Get(resourceURI, 0);

                if (!string.IsNullOrEmpty(Response))
                {
                    StringReader stringReader = new StringReader(Response);

                    lifeCycleJob = Deserialze<DCIM_LifecycleJob>(stringReader);
                }
                else
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::QueryJobStatusUsingJobID() - Unable to get instance of ConcreteJob");
                }
            }
            catch (Exception exc)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::QueryJobStatusUsingJobID() Exception in the method: " + exc.Message);
            }

            return lifeCycleJob;
        }

        /// <summary>
        /// Deletes a Lifecycle job which is obsolete to lc
        /// </summary>
        /// <param name="jobID">id of the job to be deleted</param>
        public bool DeleteLifecycleJob(string jobID)
        {
            // Deletes through DeleteJobQueue using the dictionary InvokeMethod, so the target
            // comes from GetServiceInstanceInfo on the job service, with no selector reordering.
            bool processed = false;
            string method = WSMethods.DeleteJobQueue;
            string classUri = WSMANConsts.baseuri + "root/dcim/DCIM_JobService";
            System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add(WSMANConsts.JobID, jobID);

            try
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + string.Format("{0} WSManProxyBase::DeleteLifecycleJob() - ClassUri:{1}, Job ID:{2}, Method Name:{3}", _logPrefix, classUri, jobID, method));
                // The result equals this object's _exeStatus afterward, since that overload
                // returns it.
                processed = InvokeMethod(method, classUri, parameters);
            }
            catch (Exception e)
            {
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + string.Format("{0} WSManProxyBase::DeleteLifecycleJob() - An Exception Occurred.{1}", _logPrefix, e.Message));
            }
            return processed;
        }
        
 
        /// <summary>
        /// Gets the host service tag.
        /// </summary>
        /// <param name="errorString">Any error encountered will be returned through this parameter</param>
        /// <returns>service tag as a string</returns>
        public string getHostServiceTag(out string errorString)
        {
            // Finds the computer-system instance whose Name starts with srv, locates the
            // IdentifyingDescriptions entry containing servicetag, and returns the
            // OtherIdentifyingInfo entry at the same index. Returns empty with errorString set
            // when a step fails.
            errorString = string.Empty;
            string attrClassUri = WSMANConsts.baseuri + "root/dcim/CIM_ComputerSystem";
            string attrSvcTag = string.Empty;
            string xpath = string.Empty;
            string xpathDefinedPrefix = string.Empty;
            try
            {
                int enable = this.objWsman.EnumerationFlagReturnObjectAndEPR();
                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getHostServiceTag():BeforeObjSession.Enumerate" + enable);

                // Checked before Enumerate so a failed construction yields a message instead of a
                // NullReferenceException.
                if (objSession == null)
                {
                    errorString = "objSession is null.";
                    DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag():" + errorString);
                    return string.Empty;
                }

                IWSManEnumerator responseParam = (IWSManEnumerator)objSession.Enumerate(attrClassUri, string.Empty, string.Empty, enable);

                if (responseParam != null)
                {
                    XmlDocument[] responses = GetResponseItems(responseParam);

                    if (responses != null && responses.Length > 0)
                    {
                        bool foundSrvInNameField = false;

                        // Every instance is examined in turn; there is no break after a service
                        // tag is found.
                        foreach (XmlDocument document in responses)
                        {
                            xpathDefinedPrefix = getDefinedNamespace(document.FirstChild);
                            // if there is a defined namespace specifically used, then prefix it with that
                            // else a default prefix of n1 is used
                            if (!string.IsNullOrEmpty(xpathDefinedPrefix))
                            {
                                xpath = "//" + xpathDefinedPrefix + ":";
                            }
                            else
                            {
                                xpath = WSMANConsts.defaultPrefix;
                            }

                            var navi = document.CreateNavigator();
                            
                            XsltArgumentList argsList = new XsltArgumentList();
                            argsList.AddParam("charToCount", string.Empty, document.ToString());
                            CustomContext ctx = new CustomContext(new NameTable(), argsList);
                            
                            // GetNamespaceOfPrefix yields an empty string when the root does not
                            // declare the prefix; for wsinst the declaration is then looked up one
                            // level deeper, on the root's first child.
                            if (string.IsNullOrEmpty(document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix).Trim()))
                            {
                                if (string.Equals(xpathDefinedPrefix.ToLower().Trim(), "wsinst"))
                                {
                                    //Namespace Parsing failed because the response didn't specify namespace prefixes. Construct a default prefix instead.
                                    ctx.AddNamespace(xpathDefinedPrefix, document.FirstChild.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));
                                }
                            }
                            else
                            {
                                ctx.AddNamespace(xpathDefinedPrefix, document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));
                            }

                            // Name decides whether this instance describes the host system; only
                            // names starting with srv go on to the identity arrays.
                            XPathExpression expression = XPathExpression.Compile(xpath + "Name");
                            expression.SetContext(ctx);

                            XPathNavigator naviSelected = navi.SelectSingleNode(expression);

                            if (naviSelected == null)
                            {
                                errorString = "Unable to find Name in instance of ComputerSystem";
                                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getHostServiceTag():" + errorString);
                            }
                            else
                            {
                                XmlDataDocument HostSvcTagDoc = new XmlDataDocument();
                                HostSvcTagDoc.XmlResolver = null;
                                HostSvcTagDoc.LoadXml(naviSelected.OuterXml);
                               
                                string name = HostSvcTagDoc.InnerText;
                                // Culture-aware, case-insensitive prefix test, so SRV-1 and
                                // srv:system both qualify.
                                if (name.StartsWith("srv", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    foundSrvInNameField = true;
                                    XPathNavigator navigator = document.CreateNavigator();
                                    XsltArgumentList arguments = new XsltArgumentList();
                                    arguments.AddParam("charToCount", string.Empty, document.ToString());
                                    CustomContext customContext = new CustomContext(new NameTable(), arguments);
                                    // Here the deeper lookup applies to any undeclared prefix, not
                                    // only wsinst.
                                    if (string.IsNullOrEmpty(document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix).Trim()))
                                    {
                                        customContext.AddNamespace(xpathDefinedPrefix, document.FirstChild.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));
                                    }
                                    else
                                    {
                                        customContext.AddNamespace(xpathDefinedPrefix, document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));
                                    }

                                    XPathExpression expressionFirst = XPathExpression.Compile(xpath + "IdentifyingDescriptions");
                                    expressionFirst.SetContext(customContext);

                                    // Select returns every IdentifyingDescriptions element; their
                                    // order is what pairs them with OtherIdentifyingInfo.
                                    XPathNodeIterator naviSelectedFirst = navigator.Select(expressionFirst);
                                    if (naviSelectedFirst != null && naviSelectedFirst.Count != 0)
                                    {
                                        DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag() - Parsed Identifying Descriptions node");
                                        int positionOfServiceTag = -1;
                                        int intPosition = 0;

                                        foreach (XPathNavigator oSelector in naviSelectedFirst)
                                        {
                                            XmlDataDocument svcTagDoc = new XmlDataDocument();
                                            svcTagDoc.XmlResolver = null;
                                            svcTagDoc.LoadXml(oSelector.OuterXml);

                                            // Index i of the description array pairs with index i
                                            // of OtherIdentifyingInfo; descriptions CIM:GUID and
                                            // X:ServiceTag give position 1, so the second
                                            // OtherIdentifyingInfo value is returned. Matching is
                                            // a case-insensitive contains, so the first entry
                                            // mentioning servicetag wins.
                                            if (svcTagDoc.InnerText.ToLower().Contains("servicetag"))
                                            {
                                                positionOfServiceTag = intPosition;
                                                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag() - Found service tag at position " + positionOfServiceTag);
                                                break;
                                            }
                                            intPosition++;
                                        }

                                        if (positionOfServiceTag != -1)
                                        {
                                            XPathNavigator navigatorSecond = document.CreateNavigator();
                                            XsltArgumentList argumentsSecond = new XsltArgumentList();
                                            argumentsSecond.AddParam("charToCount", string.Empty, document.ToString());
                                            CustomContext customContextSecond = new CustomContext(new NameTable(), argumentsSecond);
                                            if (string.IsNullOrEmpty(document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix).Trim()))
                                            {
                                                customContextSecond.AddNamespace(xpathDefinedPrefix, document.FirstChild.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));
                                            }
                                            else
                                            {
                                                customContextSecond.AddNamespace(xpathDefinedPrefix, document.FirstChild.GetNamespaceOfPrefix(xpathDefinedPrefix));
                                            }

                                            XPathExpression expressionSecond = XPathExpression.Compile(xpath + "OtherIdentifyingInfo");
                                            expressionSecond.SetContext(customContextSecond);

                                            XPathNodeIterator naviSelectedSecond = navigatorSecond.Select(expressionSecond);

                                            DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag() - Number of OtherIdentifyingInfo " + naviSelectedSecond.Count);

                                            // Requires the found position to exist in the second
                                            // array; a shorter OtherIdentifyingInfo array reports
                                            // that the array was not found.
                                            if ((naviSelectedSecond != null) && (naviSelectedSecond.Count > 0) && positionOfServiceTag >= 0 && positionOfServiceTag < naviSelectedSecond.Count)
                                            {
                                                while (naviSelectedSecond.MoveNext())
                                                {
                                                    XmlNode node = ((IHasXmlNode)naviSelectedSecond.Current).GetNode();

                                                    // CurrentPosition is 1-based once MoveNext has run,
                                                    // hence the subtraction before comparing with the
                                                    // 0-based index.
                                                    if (naviSelectedSecond.CurrentPosition - 1 == positionOfServiceTag)
                                                    {
                                                        attrSvcTag = node.InnerText;
                                                    }
                                                }

                                                if (string.IsNullOrEmpty(attrSvcTag))
                                                {
                                                    errorString = "Parsed empty svc tag on system";
                                                    DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag() - " + errorString);
                                                }
                                                else
                                                {
                                                    DLCUtilLogger.Instance.WriteServerInfo(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag() - Parsed " + attrSvcTag);
                                                }
                                            }
                                            else
                                            {
                                                errorString = "Unable to find Other Identifying info array in instance of ComputerSystem";
                                                DLCUtilLogger.Instance.Warn(_logPrefix + "WSManProxy::getHostServiceTag():" + errorString);
                                            }
                                        }
                                        else
                                        {
                                            errorString = "Unable to find service tag in the identifying desc array";
                                            DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag() : " + errorString);
                                         }
                                    }
                                    else
                                    {
                                        errorString = "Unable to find Identifying Desc array in instance of ComputerSystem";
                                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag():" + errorString);
                                    }
                                }
                                else if (!foundSrvInNameField)
                                {
                                    errorString = "Name does not start with srv";
                                }
                            }
                        }
                    }
                    else
                    {
                        errorString = "Enumerate op on CIM ComputerSystem returned null / empty";
                        DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag()-: " + errorString);
                    }
                }
                else 
                {
                    errorString = "Unable to enumerate instances of CIM ComputerSystem";
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag()-: " + errorString);
                }
            }
            catch (Exception exception)
            {
                errorString = exception.Message;
                DLCUtilLogger.Instance.WriteServerError(string.Empty, _logPrefix + "WSManProxy::getHostServiceTag() - Exception:" + errorString, exception);
            }

            return attrSvcTag;
        }

        /// <summary>
        /// Check whether the Lifecycle Controller is 1.5 or greater
        /// </summary>
        /// <param name="hostName">The host name</param>
        /// <param name="ipAddress">The Ip Address</param>
        /// <param name="authInfo">The authentication info for the server</param>
        /// <param name="currentLCVersion">Object holding the version info for the remote server</param>
        /// <returns>Whether PRU version is 1.5 or above</returns>
        public static bool IsLifecycleControllerVersion15AndAbove(string hostName, string ipAddress, AuthInfo authInfo, LifecycleControllerVersion currentLCVersion)
        {
            // Picks the monolithic or modular threshold from WSMANConsts by
            // currentLCVersion.IsMonolithic and delegates to CompareLifecycleControllerVersion,
            // with hostName serving as its log prefix.
            bool result = false;

            if (currentLCVersion.IsMonolithic)
            {
                result = CompareLifecycleControllerVersion(currentLCVersion, WSMANConsts.versionLC15Monolithic, hostName);
            }
            else
            {
                result = CompareLifecycleControllerVersion(currentLCVersion, WSMANConsts.versionLC15Modular, hostName);
            }

            return result;
        }

        /// <summary>
        /// Static, so it is shared by all instances and threads; a second concurrent
        /// GetSystemViewAsync overwrites the first result.
        /// </summary>
        private static SystemView _SystemView;

        /// <summary>
        /// Stores the view first and then signals resetEvent, so a thread waiting on the event
        /// reads _SystemView only after it has been written.
        /// </summary>
        private static void GetSystemViewAsync(WSSystemView wsSystemView, ManualResetEvent resetEvent)
        {
            _SystemView = wsSystemView.GetSystemView();
            resetEvent.Set();
        }

        /// <summary>
        /// Delegate signature matching GetSystemViewAsync, so that method can be bound and called
        /// through a delegate.
        /// </summary>
        private delegate void CallMethodSystemViewDelegate(WSSystemView wsmanProxy, ManualResetEvent resetEvent);

        /// <summary>
        /// method to compare Lifecycle Controller versions
        /// </summary>
        /// <param name="currentLCVersion">
        /// current version of Lifecycle Controller installed
        /// </param>
        /// <param name="versionToCompare">
        /// Lifecycle Controller Version to compare with
        /// </param>
        /// <param name="logPrefix">
        /// Log prefix to log messages
        /// </param>
        /// <returns>
        /// true if the current LC version is latest or equal
        /// false if the current LC version is older
        /// </returns>
        public static bool CompareLifecycleControllerVersion(LifecycleControllerVersion currentLCVersion, LifecycleControllerVersion versionToCompare, string logPrefix)
        {
            // A higher system generation passes outright and a lower one fails; within the same
            // generation both USCVersion and iDRACVersion must be at least the required values.
            // Same generation with USCVersion above but iDRACVersion below the requirement gives
            // false.
            if (currentLCVersion.SystemGeneration > versionToCompare.SystemGeneration)
            {
                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, logPrefix + "CompareLifecycleControllerVersion: Current server generation is higher than the required version");
                return true;
            }

            if (currentLCVersion.SystemGeneration < versionToCompare.SystemGeneration)
            {
                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, logPrefix + "CompareLifecycleControllerVersion: Current server generation is lower than the required version");
                return false;
            }

            if (currentLCVersion.SystemGeneration == versionToCompare.SystemGeneration)
            {
                if ((currentLCVersion.USCVersion >= versionToCompare.USCVersion) && (currentLCVersion.iDRACVersion >= versionToCompare.iDRACVersion))
                {
                    DLCUtilLogger.Instance.WriteServerInfo(string.Empty, logPrefix + "CompareLifecycleControllerVersion:: Current Lifecycle Controller version is newer ");
                    return true;
                }

                DLCUtilLogger.Instance.WriteServerInfo(string.Empty, logPrefix + "CompareLifecycleControllerVersion:: Current Lifecycle Controller and iDRAC version is older ");
                return false;
            }

            return false;
        }

        /// <summary>
        /// Read the registry and get set the skipCAcheck/skipCNcheck values
        /// </summary>
        /// <param name="skipCAcheck">flag to skip the CA check</param>
        /// <param name="skipCNcheck">flag to skip the CN check</param>
        public void getskipCA_CNcheck(out bool skipCAcheck, out bool skipCNcheck)
        {
            // Defaults both flags to false, then reads them by reflection from
            // HCD_WMI.RegistryReader in the wsmanutilities assembly: a static getRegistryReader
            // call supplies the instance and getWSManSettings fills four by-reference arguments.
            // Any missing piece leaves the defaults.
            skipCAcheck = false;
            skipCNcheck = false;

            try
            {
                // Assembly.Load throws when the assembly cannot be found; the catch below logs
                // that and keeps the defaults.
                System.Reflection.Assembly assembly = System.Reflection.Assembly.Load("wsmanutilities");
                if(assembly==null)
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::getskipCA_CNcheck():wsmanutilities assembly NOT found");
                    return;
                }
                Type myType = assembly.GetType("HCD_WMI.RegistryReader");

                if (myType == null)
                {
                    DLCUtilLogger.Instance.WriteServerError(string.Empty, "WSManProxy::getskipCA_CNcheck():HCD_WMI.RegistryReader type NOT found");
                    return;
                }
                System.Reflection.MethodInfo myMethodInfo = myType.GetMethod("getRegistryReader");

                // Called with no target and no arguments, so getRegistryReader has to be static
                // and parameterless.
                Object retObj = myMethodInfo.Invoke(null, null);

                System.Reflection.MethodInfo myMethod = myType.GetMethod("getWSManSettings");

                if(retObj == null)
                {
                    DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::getskipCA_CNcheck():retObj is null ");
                    return;
                }

                String capath = string.Empty;
                String root = string.Empty;
                // MethodInfo.Invoke writes by-reference results back into this array, which is why
                // elements 2 and 3 are read after the call instead of the local variables; the
                // strings returned in positions 0 and 1 are not used.
                object[] parameter = new object[] { capath, root, skipCAcheck, skipCNcheck };
                myMethod.Invoke(retObj, parameter);
                DLCUtilLogger.Instance.WriteServerDebug(string.Empty, "WSManProxy::getskipCA_CNcheck():myMethod.Invoke  skipCAcheck=" + parameter[2].ToString() + " skipCNcheck=" + parameter[3].ToString());
                // The casts throw if the method left non-boolean values in those slots; the catch
                // then logs it, keeping whatever was assigned before.
                skipCAcheck = (bool)parameter[2];
                skipCNcheck = (bool)parameter[3];

            }
            catch (Exception ex)
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, "WSManProxy::getskipCA_CNcheck():EXCEPTION while retrieving skipCAcheck/skipCNcheck" + ex.Message);
            }
        }
    }
}
