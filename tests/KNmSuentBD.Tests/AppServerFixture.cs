using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;

namespace KNmSuentBD.Tests
{
    /// <summary>
    /// Hosts the stand-in app server in-process on a free loopback port and captures what it logs.
    /// </summary>
    public class AppServerFixture
    {
        public readonly int Port;
        public readonly StringWriter Log = new StringWriter();
        ServiceHost host;

        public AppServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Console.SetOut(Log);
            host = AppServer.Program.Open(Port);
        }

        /// <summary>
        /// Closes the host and opens it again on the same port, which ends every open session.
        /// </summary>
        public void Restart()
        {
            host.Close();
            host = AppServer.Program.Open(Port);
        }
    }
}
