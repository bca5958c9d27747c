// Stand-in for the management controller and the local WinRM listener (not the real device or
// host program): serves WS-Management Get, Put, Enumerate/Pull and Invoke at /wsman from one XML
// data file, over https with a self-signed certificate made at start, or http.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ControllerStandIn
{
    public static class StandInServer
    {
        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Wsen = "http://schemas.xmlsoap.org/ws/2004/09/enumeration";
        private const string Transfer = "http://schemas.xmlsoap.org/ws/2004/09/transfer/";

        /// <summary>
        /// Starts serving on the URLs given; with a null user it asks for no credentials.
        /// </summary>
        public static WebApplication Start(string dataFile, IEnumerable<string> urls, string user, string password)
        {
            ControllerData data = new ControllerData(dataFile);
            X509Certificate2 certificate = CreateCertificate();
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = certificate));
            WebApplication app = builder.Build();
            foreach (string url in urls)
            {
                app.Urls.Add(url);
            }
            app.MapPost("/wsman", context => Serve(context, data, user, password));
            app.Start();
            return app;
        }

        private static X509Certificate2 CreateCertificate()
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                names.AddDnsName("localhost");
                request.CertificateExtensions.Add(names.Build());
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
                }
            }
        }

        private static async Task Serve(HttpContext context, ControllerData data, string user, string password)
        {
            // Only Basic with these exact credentials passes, and everything else gets 401,
            // whereas a WinRM listener also offers Negotiate and Kerberos.
            if (user != null && context.Request.Headers.Authorization.ToString() != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)))
            {
                Console.WriteLine("401 Unauthorized");
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                context.Response.Headers.WWWAuthenticate = "Basic realm=\"WSMAN\"";
                return;
            }

            XElement request = await XElement.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
            XElement header = request.Element(Soap + "Header");
            string action = (string)header.Element(ControllerData.Wsa + "Action");
            string resourceUri = (string)header.Element(ControllerData.Wsman + "ResourceURI");
            Dictionary<string, string> selectors = header.Elements(ControllerData.Wsman + "SelectorSet").Elements(ControllerData.Wsman + "Selector")
                .ToDictionary(selector => (string)selector.Attribute("Name"), selector => selector.Value);
            XElement body = request.Element(Soap + "Body").Elements().FirstOrDefault();
            Console.WriteLine("{0} {1} {2}", action, resourceUri, string.Join("+", selectors.Select(selector => selector.Key + "=" + selector.Value)));

            XElement reply;
            string replyAction = action + "Response";
            try
            {
                reply = Answer(data, action, resourceUri, selectors, body);
            }
            catch (ControllerFault fault)
            {
                Console.WriteLine("Fault: " + fault.Message);
                context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                // Each fault is a Sender fault with no Subcode or Detail, while WS-Management
                // faults also carry a Subcode naming the kind of fault.
                reply = new XElement(Soap + "Fault",
                    new XElement(Soap + "Code", new XElement(Soap + "Value", "s:Sender")),
                    new XElement(Soap + "Reason", new XElement(Soap + "Text", new XAttribute(XNamespace.Xml + "lang", "en-US"), fault.Message)));
                replyAction = ControllerData.Wsa.NamespaceName + "/fault";
            }

            context.Response.ContentType = "application/soap+xml;charset=UTF-8";
            await context.Response.WriteAsync(Envelope(replyAction, (string)header.Element(ControllerData.Wsa + "MessageID"), reply).ToString(SaveOptions.DisableFormatting));
        }

        private static XElement Answer(ControllerData data, string action, string resourceUri, Dictionary<string, string> selectors, XElement body)
        {
            if (action == Transfer + "Get")
            {
                return data.Get(resourceUri, selectors);
            }
            if (action == Transfer + "Put")
            {
                Console.WriteLine(body);
                return data.Put(resourceUri, selectors, body);
            }
            if (action == Wsen.NamespaceName + "/Enumerate")
            {
                XElement filter = body.Element(ControllerData.Wsman + "Filter");
                string context = data.Enumerate(resourceUri, selectors, (string)filter, (string)filter?.Attribute("Dialect"), (string)body.Element(ControllerData.Wsman + "EnumerationMode"));
                return new XElement(Wsen + "EnumerateResponse", new XElement(Wsen + "EnumerationContext", context));
            }
            if (action == Wsen.NamespaceName + "/Pull")
            {
                string context = (string)body.Element(Wsen + "EnumerationContext");
                bool endOfSequence;
                List<XElement> items = data.Pull(context, (int?)body.Element(Wsen + "MaxElements") ?? 1, out endOfSequence);
                return new XElement(Wsen + "PullResponse",
                    endOfSequence ? null : new XElement(Wsen + "EnumerationContext", context),
                    new XElement(Wsen + "Items", items),
                    endOfSequence ? new XElement(Wsen + "EndOfSequence") : null);
            }
            // Transfer Create and Delete and Enumeration Release fault here, though WS-Management
            // defines all three.
            if (!action.StartsWith(resourceUri + "/", StringComparison.Ordinal))
            {
                throw new ControllerFault("The action is not supported: " + action);
            }
            Console.WriteLine(body);
            return data.Invoke(resourceUri, selectors, action.Substring(resourceUri.Length + 1));
        }

        /// <summary>
        /// The reply envelope. Instance and output elements take the prefix n1: it is declared on
        /// the Envelope for the first of their namespaces, and again on an element of another one.
        /// </summary>
        private static XElement Envelope(string action, string relatesTo, XElement reply)
        {
            XNamespace[] protocol = { Soap, ControllerData.Wsa, ControllerData.Wsman, Wsen, XNamespace.Xml };
            XNamespace instanceNamespace = null;
            foreach (XElement element in reply.DescendantsAndSelf().Where(e => !protocol.Contains(e.Name.Namespace) && (e.Parent == null || protocol.Contains(e.Parent.Name.Namespace))))
            {
                if (instanceNamespace == null)
                {
                    instanceNamespace = element.Name.Namespace;
                }
                else if (element.Name.Namespace != instanceNamespace)
                {
                    element.Add(new XAttribute(XNamespace.Xmlns + "n1", element.Name.NamespaceName));
                }
            }

            return new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XAttribute(XNamespace.Xmlns + "wsa", ControllerData.Wsa),
                new XAttribute(XNamespace.Xmlns + "wsman", ControllerData.Wsman),
                new XAttribute(XNamespace.Xmlns + "wsen", Wsen),
                instanceNamespace == null ? null : new XAttribute(XNamespace.Xmlns + "n1", instanceNamespace),
                new XElement(Soap + "Header",
                    new XElement(ControllerData.Wsa + "To", ControllerData.Wsa.NamespaceName + "/role/anonymous"),
                    new XElement(ControllerData.Wsa + "Action", action),
                    new XElement(ControllerData.Wsa + "RelatesTo", relatesTo),
                    new XElement(ControllerData.Wsa + "MessageID", "uuid:" + Guid.NewGuid())),
                new XElement(Soap + "Body", reply));
        }
    }
}
