// Stand-in for the management controller (not the real device): a request it cannot serve,
// answered with a SOAP fault.
using System;

namespace ControllerStandIn
{
    public class ControllerFault : Exception
    {
        public ControllerFault(string reason)
            : base(reason)
        {
        }
    }
}
