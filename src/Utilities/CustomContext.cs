using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Utilities
{
    /// <summary>
    /// XPath context that resolves the prefixes the callers add, so that the controller's
    /// prefixed elements can be selected.
    /// </summary>
    public class CustomContext : XsltContext
    {
        /// <summary>
        /// The argument list holds no variable or function that the library's expressions use.
        /// </summary>
        public CustomContext(NameTable nameTable, XsltArgumentList argList)
            : base(nameTable)
        {
        }

        public override bool Whitespace
        {
            get { return true; }
        }

        public override bool PreserveWhitespace(XPathNavigator node)
        {
            return true;
        }

        public override int CompareDocument(string baseUri, string nextbaseUri)
        {
            return 0;
        }

        public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] argTypes)
        {
            return null;
        }

        public override IXsltContextVariable ResolveVariable(string prefix, string name)
        {
            return null;
        }
    }
}
