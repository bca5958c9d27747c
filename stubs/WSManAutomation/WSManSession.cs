// Replacement of the WinRM scripting library's session (Windows only): each call is one
// WS-Management SOAP request sent by HTTP(S) POST to the session's URL.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security;
using System.Text;
using System.Xml;

namespace WSManAutomation
{
    public class WSManSession : IWSManSession
    {
        private const string Soap = "http://www.w3.org/2003/05/soap-envelope";
        private const string Addressing = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        private const string Management = "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd";
        private const string Enumeration = "http://schemas.xmlsoap.org/ws/2004/09/enumeration";
        private const string Transfer = "http://schemas.xmlsoap.org/ws/2004/09/transfer/";

        private const string EnvelopeFormat =
            "<s:Envelope xmlns:s=\"" + Soap + "\" xmlns:wsa=\"" + Addressing + "\" xmlns:wsman=\"" + Management + "\" xmlns:wsen=\"" + Enumeration + "\">" +
            "<s:Header><wsa:To>{0}</wsa:To><wsman:ResourceURI s:mustUnderstand=\"true\">{1}</wsman:ResourceURI>" +
            "<wsa:ReplyTo><wsa:Address s:mustUnderstand=\"true\">" + Addressing + "/role/anonymous</wsa:Address></wsa:ReplyTo>" +
            "<wsa:Action s:mustUnderstand=\"true\">{2}</wsa:Action><wsa:MessageID>uuid:{3}</wsa:MessageID>{4}</s:Header>" +
            "<s:Body>{5}</s:Body></s:Envelope>";

        private readonly string url;
        private readonly HttpClient client;

        internal WSManSession(string url, int flags, IWSManConnectionOptions options)
        {
            this.url = url;
            bool skipCACheck = (flags & 0x2000) != 0;
            bool skipCNCheck = (flags & 0x4000) != 0;
            HttpClientHandler handler = new HttpClientHandler();
            handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
            {
                if (skipCACheck)
                {
                    errors &= ~SslPolicyErrors.RemoteCertificateChainErrors;
                }
                if (skipCNCheck)
                {
                    errors &= ~SslPolicyErrors.RemoteCertificateNameMismatch;
                }
                return errors == SslPolicyErrors.None;
            };
            client = new HttpClient(handler);
            if (options != null && options.UserName != null)
            {
                string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(options.UserName + ":" + options.Password));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            }
        }

        public string Get(string resourceUri, int flags)
        {
            return FirstChildOf(Send(Transfer + "Get", resourceUri, string.Empty));
        }

        public string Put(string resourceUri, string resource, int flags)
        {
            return FirstChildOf(Send(Transfer + "Put", resourceUri, resource));
        }

        /// <summary>
        /// actionUri is the method's name; the action sent is the ResourceURI followed by it.
        /// </summary>
        public string Invoke(string actionUri, string resourceUri, string parameters, int flags)
        {
            return FirstChildOf(Send(resourceUri.Split('?')[0] + "/" + actionUri, resourceUri, parameters));
        }

        public object Enumerate(string resourceUri, string filter, string dialect, int flags)
        {
            StringBuilder body = new StringBuilder("<wsen:Enumerate>");
            if (!string.IsNullOrEmpty(filter))
            {
                body.AppendFormat("<wsman:Filter Dialect=\"{0}\">{1}</wsman:Filter>", SecurityElement.Escape(dialect), SecurityElement.Escape(filter));
            }
            if ((flags & 0x4) != 0)
            {
                body.Append("<wsman:EnumerationMode>EnumerateObjectAndEPR</wsman:EnumerationMode>");
            }
            else if ((flags & 0x2) != 0)
            {
                body.Append("<wsman:EnumerationMode>EnumerateEPR</wsman:EnumerationMode>");
            }
            body.Append("</wsen:Enumerate>");

            XmlElement response = Send(Enumeration + "/Enumerate", resourceUri, body.ToString());
            return new WSManEnumerator(this, resourceUri, response.SelectSingleNode("wsen:EnumerateResponse/wsen:EnumerationContext", Namespaces(response)).InnerText);
        }

        /// <summary>
        /// Pulls the next items into the queue; returns the context for the next Pull, or null at
        /// the end of the sequence.
        /// </summary>
        internal string Pull(string resourceUri, string context, Queue<string> items)
        {
            string body = "<wsen:Pull><wsen:EnumerationContext>" + SecurityElement.Escape(context) + "</wsen:EnumerationContext><wsen:MaxElements>20</wsen:MaxElements></wsen:Pull>";
            XmlElement response = Send(Enumeration + "/Pull", resourceUri, body);
            XmlNamespaceManager namespaces = Namespaces(response);
            foreach (XmlElement item in response.SelectNodes("wsen:PullResponse/wsen:Items/*", namespaces))
            {
                items.Enqueue(WithScope(item));
            }
            if (response.SelectSingleNode("wsen:PullResponse/wsen:EndOfSequence", namespaces) != null)
            {
                return null;
            }
            return response.SelectSingleNode("wsen:PullResponse/wsen:EnumerationContext", namespaces).InnerText;
        }

        /// <summary>
        /// Sends one request; returns the reply's Body, or throws with the server's reason for a
        /// SOAP fault or an HTTP error.
        /// </summary>
        private XmlElement Send(string action, string resourceUri, string body)
        {
            string[] parts = resourceUri.Split(new char[] { '?' }, 2);
            StringBuilder selectors = new StringBuilder();
            if (parts.Length == 2)
            {
                selectors.Append("<wsman:SelectorSet>");
                foreach (string selector in parts[1].Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] pair = selector.Split(new char[] { '=' }, 2);
                    selectors.AppendFormat("<wsman:Selector Name=\"{0}\">{1}</wsman:Selector>", SecurityElement.Escape(pair[0]), SecurityElement.Escape(pair.Length == 2 ? pair[1] : string.Empty));
                }
                selectors.Append("</wsman:SelectorSet>");
            }

            string envelope = string.Format(EnvelopeFormat, SecurityElement.Escape(url), SecurityElement.Escape(parts[0]), SecurityElement.Escape(action), Guid.NewGuid(), selectors, body);
            StringContent content = new StringContent(envelope, Encoding.UTF8);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/soap+xml;charset=UTF-8");
            HttpResponseMessage response = client.PostAsync(url, content).GetAwaiter().GetResult();
            string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            XmlElement replyBody = null;
            XmlNode fault = null;
            if (text.Length > 0)
            {
                XmlDocument reply = new XmlDocument();
                reply.XmlResolver = null;
                reply.LoadXml(text);
                XmlNamespaceManager namespaces = Namespaces(reply);
                replyBody = (XmlElement)reply.SelectSingleNode("/s:Envelope/s:Body", namespaces);
                fault = reply.SelectSingleNode("/s:Envelope/s:Body/s:Fault/s:Reason/s:Text", namespaces);
            }
            if (fault != null)
            {
                throw new HttpRequestException(fault.InnerText, null, response.StatusCode);
            }
            if (!response.IsSuccessStatusCode || replyBody == null)
            {
                throw new HttpRequestException(string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase), null, response.StatusCode);
            }
            return replyBody;
        }

        private static XmlNamespaceManager Namespaces(XmlNode node)
        {
            XmlNamespaceManager namespaces = new XmlNamespaceManager((node.OwnerDocument ?? (XmlDocument)node).NameTable);
            namespaces.AddNamespace("s", Soap);
            namespaces.AddNamespace("wsen", Enumeration);
            return namespaces;
        }

        private static string FirstChildOf(XmlElement body)
        {
            foreach (XmlNode child in body.ChildNodes)
            {
                if (child is XmlElement)
                {
                    return WithScope((XmlElement)child);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The element's XML with every namespace declaration in scope there on its root element.
        /// </summary>
        private static string WithScope(XmlElement element)
        {
            XmlElement copy = (XmlElement)element.CloneNode(true);
            for (XmlNode ancestor = element.ParentNode; ancestor is XmlElement; ancestor = ancestor.ParentNode)
            {
                foreach (XmlAttribute attribute in ancestor.Attributes)
                {
                    if ((attribute.Prefix == "xmlns" || attribute.Name == "xmlns") && !copy.HasAttribute(attribute.Name))
                    {
                        copy.SetAttribute(attribute.Name, attribute.Value);
                    }
                }
            }
            return copy.OuterXml;
        }
    }
}
