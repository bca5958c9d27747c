// Replacement of the WinRM scripting library's enumerator (Windows only): pulls the items of an
// enumeration from the server as they are read.
using System.Collections.Generic;

namespace WSManAutomation
{
    public class WSManEnumerator : IWSManEnumerator
    {
        private readonly WSManSession session;
        private readonly string resourceUri;
        private readonly Queue<string> items = new Queue<string>();
        private string context;

        internal WSManEnumerator(WSManSession session, string resourceUri, string context)
        {
            this.session = session;
            this.resourceUri = resourceUri;
            this.context = context;
        }

        public bool AtEndOfStream
        {
            get
            {
                Fill();
                return items.Count == 0;
            }
        }

        public string ReadItem()
        {
            Fill();
            return items.Dequeue();
        }

        private void Fill()
        {
            while (items.Count == 0 && context != null)
            {
                context = session.Pull(resourceUri, context, items);
            }
        }
    }
}
