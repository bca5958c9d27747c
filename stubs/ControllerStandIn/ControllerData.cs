// Stand-in for the management controller (not the real device): its whole state, loaded from one
// XML data file. The root element holds instances (any element in a namespace; its class, which a
// resource URI must name exactly, is the namespace's last segment) and Method elements (Class,
// Name) with one or more Output elements; each call of a method takes the next output, and the
// last one repeats. An output element that carries a JobClass attribute creates a job of that
// class with the properties it holds, and the reply carries the job's EPR under that element's name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ControllerStandIn
{
    public class ControllerData
    {
        public const string ControllerSchema = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/";
        public static readonly XNamespace Wsa = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        public static readonly XNamespace Wsman = "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd";
        private const string WqlDialect = "http://schemas.microsoft.com/wbem/wsman/1/WQL";
        /// <summary>
        /// Only a WQL filter of the form select * from a class where one property equals a
        /// single-quoted value, with backslash escapes, is accepted in this stub; WQL also allows
        /// AND, OR and other comparisons, and the stub answers those with a fault.
        /// </summary>
        private static readonly Regex WqlQuery = new Regex(@"^\s*select\s+\*\s+from\s+\w+\s+where\s+(\w+)\s*=\s*'((?:[^'\\]|\\.)*)'\s*$", RegexOptions.IgnoreCase);

        private readonly object sync = new object();
        private readonly List<XElement> instances = new List<XElement>();
        private readonly List<XElement> methods = new List<XElement>();
        private readonly Dictionary<XElement, int> callCounts = new Dictionary<XElement, int>();
        private readonly Dictionary<string, Queue<XElement>> enumerations = new Dictionary<string, Queue<XElement>>();
        private int lastJobNumber;

        public ControllerData(string dataFile)
        {
            foreach (XElement element in XElement.Load(dataFile).Elements())
            {
                if (element.Name == "Method")
                {
                    methods.Add(element);
                }
                else if (element.Name.Namespace != XNamespace.None)
                {
                    instances.Add(WithoutDeclarations(element));
                }
            }
        }

        public static string ClassOf(string resourceUri)
        {
            return resourceUri.TrimEnd('/').Substring(resourceUri.TrimEnd('/').LastIndexOf('/') + 1);
        }

        public XElement Get(string resourceUri, IDictionary<string, string> selectors)
        {
            lock (sync)
            {
                return new XElement(Find(resourceUri, selectors));
            }
        }

        public XElement Put(string resourceUri, IDictionary<string, string> selectors, XElement resource)
        {
            lock (sync)
            {
                XElement replacement = WithoutDeclarations(resource);
                instances[instances.IndexOf(Find(resourceUri, selectors))] = replacement;
                return new XElement(replacement);
            }
        }

        /// <summary>
        /// Starts an enumeration in the mode given (EnumerateObjectAndEPR, EnumerateEPR, or null for
        /// the objects alone) and returns its context.
        /// </summary>
        public string Enumerate(string resourceUri, IDictionary<string, string> selectors, string filter, string dialect, string mode)
        {
            lock (sync)
            {
                IEnumerable<XElement> found = Select(ClassOf(resourceUri), selectors);
                if (!string.IsNullOrEmpty(filter))
                {
                    Match query = WqlQuery.Match(filter);
                    if (dialect != WqlDialect || !query.Success)
                    {
                        throw new ControllerFault("The filter could not be processed: " + filter);
                    }
                    string value = Regex.Replace(query.Groups[2].Value, @"\\(.)", "$1");
                    found = found.Where(instance => HasProperty(instance, query.Groups[1].Value, value));
                }

                Queue<XElement> items = new Queue<XElement>();
                foreach (XElement instance in found)
                {
                    if (mode == "EnumerateObjectAndEPR")
                    {
                        items.Enqueue(new XElement(Wsman + "Item", new XElement(instance), EndpointReference(instance, Wsa + "EndpointReference")));
                    }
                    else
                    {
                        items.Enqueue(mode == "EnumerateEPR" ? EndpointReference(instance, Wsa + "EndpointReference") : new XElement(instance));
                    }
                }
                string context = "uuid:" + Guid.NewGuid();
                enumerations.Add(context, items);
                return context;
            }
        }

        /// <summary>
        /// Takes the next items of an enumeration; endOfSequence tells that none are left.
        /// </summary>
        public List<XElement> Pull(string context, int maxElements, out bool endOfSequence)
        {
            lock (sync)
            {
                Queue<XElement> items;
                if (!enumerations.TryGetValue(context, out items))
                {
                    throw new ControllerFault("The enumeration context is not valid: " + context);
                }
                List<XElement> pulled = new List<XElement>();
                while (items.Count > 0 && pulled.Count < maxElements)
                {
                    pulled.Add(items.Dequeue());
                }
                endOfSequence = items.Count == 0;
                if (endOfSequence)
                {
                    enumerations.Remove(context);
                }
                return pulled;
            }
        }

        /// <summary>
        /// Answers a method call on the instance addressed with the method's next output, in the
        /// namespace of that instance.
        /// </summary>
        public XElement Invoke(string resourceUri, IDictionary<string, string> selectors, string methodName)
        {
            lock (sync)
            {
                XNamespace ns = Find(resourceUri, selectors).Name.Namespace;
                string className = ClassOf(resourceUri);
                XElement method = methods.FirstOrDefault(m => (string)m.Attribute("Class") == className && (string)m.Attribute("Name") == methodName);
                if (method == null)
                {
                    throw new ControllerFault("The method " + methodName + " is not supported by " + className);
                }

                int calls;
                callCounts.TryGetValue(method, out calls);
                callCounts[method] = calls + 1;
                List<XElement> outputs = method.Elements("Output").ToList();
                XElement output = outputs[Math.Min(calls, outputs.Count - 1)];

                XElement reply = new XElement(ns + (methodName + "_OUTPUT"));
                foreach (XElement element in output.Elements())
                {
                    string jobClass = (string)element.Attribute("JobClass");
                    if (jobClass == null)
                    {
                        reply.Add(new XElement(ns + element.Name.LocalName, element.Value));
                    }
                    else
                    {
                        XNamespace jobNamespace = ControllerSchema + jobClass;
                        // A job made here keeps the properties its output element gives and never
                        // advances, whereas a real job's status changes as it runs.
                        XElement job = new XElement(jobNamespace + jobClass, new XElement(jobNamespace + "InstanceID", string.Format("JID_{0:D12}", ++lastJobNumber)));
                        foreach (XElement property in element.Elements())
                        {
                            job.Add(new XElement(jobNamespace + property.Name.LocalName, property.Value));
                        }
                        instances.Add(job);
                        reply.Add(EndpointReference(job, ns + element.Name.LocalName));
                    }
                }
                return reply;
            }
        }

        private XElement Find(string resourceUri, IDictionary<string, string> selectors)
        {
            // The first matching instance is used even when the selectors match several, whereas
            // WS-Management answers ambiguous selectors with an InvalidSelectors fault.
            XElement instance = Select(ClassOf(resourceUri), selectors).FirstOrDefault();
            if (instance == null)
            {
                throw new ControllerFault("No instance of " + ClassOf(resourceUri) + " matches the selectors given");
            }
            return instance;
        }

        private IEnumerable<XElement> Select(string className, IDictionary<string, string> selectors)
        {
            // The __cimnamespace selector is skipped, so any CIM namespace asked for reaches the
            // same instances, while a real service looks the class up in the namespace named.
            return instances.Where(instance => ClassOf(instance.Name.NamespaceName) == className
                && selectors.All(selector => selector.Key == "__cimnamespace" || HasProperty(instance, selector.Key, selector.Value))).ToList();
        }

        private static bool HasProperty(XElement instance, string name, string value)
        {
            return instance.Elements().Any(property => property.Name.LocalName == name && property.Value == value);
        }

        /// <summary>
        /// The instance's EPR: its key properties as selectors, InstanceID where it has one.
        /// </summary>
        private static XElement EndpointReference(XElement instance, XName name)
        {
            string[] keys = instance.Element(instance.Name.Namespace + "InstanceID") != null
                ? new[] { "InstanceID" }
                : new[] { "CreationClassName", "Name", "SystemCreationClassName", "SystemName" };
            return new XElement(name,
                new XElement(Wsa + "Address", Wsa.NamespaceName + "/role/anonymous"),
                new XElement(Wsa + "ReferenceParameters",
                    new XElement(Wsman + "ResourceURI", instance.Name.NamespaceName),
                    new XElement(Wsman + "SelectorSet",
                        keys.Select(key => instance.Element(instance.Name.Namespace + key))
                            .Where(property => property != null)
                            .Select(property => new XElement(Wsman + "Selector", new XAttribute("Name", property.Name.LocalName), property.Value)))));
        }

        /// <summary>
        /// A copy without namespace declarations, so that the reply declares its own prefixes.
        /// </summary>
        private static XElement WithoutDeclarations(XElement element)
        {
            XElement copy = new XElement(element);
            copy.DescendantsAndSelf().Attributes().Where(attribute => attribute.IsNamespaceDeclaration).Remove();
            return copy;
        }
    }
}
