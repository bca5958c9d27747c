/*
 * Reads the system view instance over WS-Management and maps its properties into a SystemView
 * object. GetSystemView enumerates the FENVAVIK_SystemView resource through the inherited
 * Enumerate method. It then pulls each property with the static GetValue, which binds the
 * document's namespace prefix into an XPath context and returns the text of the first match.
 * Results are reported both by the return value and by the inherited _exeStatus and _exeStatusMesg
 * fields.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Security;

using DLC.ConfigUtility.Common;
using DLC.ConfigUtility.Types;

using Utilities;

namespace wsmanutilities
{
    public class WSSystemView : WSManProxyBase
    {
        public WSSystemView(string ipAddr, AuthInfo authInfo)
            : base(ipAddr, authInfo)
        {
        }
        public WSSystemView(string ipAddr, string username, SecureString password)
            : base(ipAddr, new AuthInfo(username, password))
        {
        }
        public WSSystemView(WSManAutomation.IWSManSession wsmanSession)
            : base(wsmanSession)
        {
        }
        public WSManAutomation.IWSManSession Session
        {
            get { return objSession; }
        }
        public SystemView GetSystemView()
        {
            // Reset first so an earlier failure does not carry over; a null enumeration result
            // returns null while the status stays true.
            _exeStatus = true;
            string source = string.Format("{0}{1}{2}", WSMANConsts.baseuri, WSMANConsts.osdsvcnamespace, "FENVAVIK_SystemView");
            SystemView sv = new SystemView();
            try
            {
                XmlDocument[] xmldocs = Enumerate(source);
                if (xmldocs == null)
                {
                    return null;
                }

                // Each document overwrites every field, so with several instances the view holds
                // the last one's values; an empty array returns a view with default fields.
                foreach (XmlDocument xmldoc in xmldocs)
                {
                    sv.assetTag = GetValue(WSSystemView.ASSETTAG, xmldoc);
                    sv.HostName = GetValue(WSSystemView.HOSTNAME, xmldoc);
                    sv.Model = GetValue(WSSystemView.MODEL, xmldoc);
                    sv.ServiceTag = GetValue(WSSystemView.SERVICETAG, xmldoc);
                    sv.LastSystemInventoryTime = GetValue(WSSystemView.LASTSYSTEMINVENTORYTIME, xmldoc);
                    sv.LastUpdateTime = GetValue(WSSystemView.LASTUPDATETIME, xmldoc);
                    sv.PlatformGUID = GetValue(WSSystemView.PLATFORMGUID, xmldoc);
                    sv.SystemGeneration = GetValue(WSSystemView.SYSTEMGENERATION, xmldoc);
                    sv.NodeID = GetValue(WSSystemView.NODEID, xmldoc);
                    sv.BaseBoardChassisSlot = GetValue(WSSystemView.BASEBOARDCHASSISSLOT, xmldoc);
                    sv.ChassisModel = GetValue(WSSystemView.CHASSISMODEL, xmldoc);
                    sv.ChassisName = GetValue(WSSystemView.CHASSISNAME, xmldoc);
                    sv.CMCIP = GetValue(WSSystemView.CMCIP, xmldoc);
                    sv.ChassisServiceTag = GetValue(WSSystemView.CHASSISSERVICETAG, xmldoc);
                    sv.ChassisSystemHeight = GetValue(WSSystemView.CHASSISSYSTEMHEIGHT, xmldoc);
                    sv.SystemID = GetValue(WSSystemView.SYSTEMID, xmldoc);
                    // Model is read again and normalized: "M710H" becomes "M710HD", while "M710HD"
                    // stays unchanged because it does not end in M710H.
                    string mdl = GetValue(WSSystemView.MODEL, xmldoc);
                    sv.Model = mdl.EndsWith(M710H) ? mdl.Replace(M710H, M710HD) : mdl;
                    sv.smbiosGUID = GetValue(SMBIOSGUID, xmldoc);
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from GetValue on a document without a first child,
                // is recorded for callers and yields null rather than a partly filled view.
                _exeStatus = false;
                _exeStatusMesg = ex.Message;
                DLCUtilLogger.Instance.Error(ex);
                return null;
            }
            return sv;
        }

        public const string ASSETTAG = "AssetTag";
        public const string HOSTNAME = "HostName";
        public const string MODEL = "Model";
        public const string SERVICETAG = "ServiceTag";
        public const string LASTSYSTEMINVENTORYTIME = "LastSystemInventoryTime";
        public const string LASTUPDATETIME = "LastUpdateTime";
        public const string PLATFORMGUID = "PlatformGUID";
        public const string SYSTEMGENERATION = "SystemGeneration";
        public const string NODEID = "NodeID";
        public const string BASEBOARDCHASSISSLOT = "BaseBoardChassisSlot";
        public const string CHASSISMODEL = "ChassisModel";
        public const string CHASSISNAME = "ChassisName";
        public const string CMCIP = "CMCIP";
        public const string CHASSISSERVICETAG = "ChassisServiceTag";
        public const string CHASSISSYSTEMHEIGHT = "ChassisSystemHeight";
        public const string SYSTEMID = "SystemID";
        private const string M710H = "M710H";
        private const string M710HD = "M710HD";
        private const string SMBIOSGUID = "smbiosGUID";
        /// <summary>
        /// Returns the joined text of the first node matched for elementName, or an empty string
        /// when nothing matches; xmlNode must have a first child.
        /// </summary>
        public static string GetValue(string elementName, XmlNode xmlNode)
        {
            string val = string.Empty;

            WSManProxyBase.CreateNsMgr(xmlNode.FirstChild);
            string pathFunc = GetXPathString(elementName, xmlNode.FirstChild);
            string overrideNs = getDefinedNamespace(xmlNode.FirstChild);
            XPathNavigator navigator = xmlNode.CreateNavigator();
            XsltArgumentList argList = new XsltArgumentList();
            argList.AddParam("charToCount", string.Empty, xmlNode.ToString());
            CustomContext ctx = new CustomContext(new NameTable(), argList);


            // GetNamespaceOfPrefix returns an empty string for an undeclared prefix; then only
            // wsinst, compared after lowercasing and trimming, is retried on the grandchild, and
            // any other undeclared prefix gets no binding.
            if (string.IsNullOrEmpty(xmlNode.FirstChild.GetNamespaceOfPrefix(overrideNs).Trim()))
            {
                if (string.Equals(overrideNs.ToLower().Trim(), "wsinst"))
                {
                    ctx.AddNamespace(overrideNs, xmlNode.FirstChild.FirstChild.GetNamespaceOfPrefix(overrideNs));
                }

            }
            else
            {
                ctx.AddNamespace(overrideNs, xmlNode.FirstChild.GetNamespaceOfPrefix(overrideNs));

            }
            XPathExpression expr = XPathExpression.Compile(pathFunc);
            // The context must be attached before selection, or prefixed names in the expression
            // cannot be resolved and selection throws.
            expr.SetContext(ctx);

            XPathNavigator node = navigator.SelectSingleNode(expr);
            if (node != null)
            {
                // The match is reparsed with external resolution off, and InnerText then joins the
                // text of all its descendants.
                XmlDataDocument doc = new XmlDataDocument();
                doc.XmlResolver = null;
                doc.LoadXml(node.OuterXml);
                val = doc.InnerText;
            }
            return val;
        }

    }
}
