// Stand-in for the management controller and the local WinRM listener (not the real device or
// host program). Usage: ControllerStandIn <data file> <url>[;<url>...] [<user> <password>]
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace ControllerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 4)
            {
                Console.Error.WriteLine("usage: ControllerStandIn <data file> <url>[;<url>...] [<user> <password>]");
                return 2;
            }

            WebApplication app = StandInServer.Start(args[0], args[1].Split(';'), args.Length == 4 ? args[2] : null, args.Length == 4 ? args[3] : null);
            Console.WriteLine("Serving WS-Management at " + string.Join(", ", app.Urls.Select(url => url + "/wsman")));
            app.WaitForShutdown();
            return 0;
        }
    }
}
