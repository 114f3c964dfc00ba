// A plain stand-in for the app server: it hosts AppServerService on the port given as args[0].
using System;
using System.ServiceModel;
using System.Threading;
using KNmSuentBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Opens the service at the address that ServiceWrapper builds for this port.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/" + nameof(IAppServerService));
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            var host = Open(int.Parse(args[0]));
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
