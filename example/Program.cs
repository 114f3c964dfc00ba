/*
 * Logs in to the app server named by the host and port arguments with the user and password
 * arguments, prints the server date, then stores a UTF-8 packet under the provider name "Example"
 * and reads it back by that name.
 */
using System;
using System.Text;
using KNmSuentBD;

namespace Example
{
    /// <summary>
    /// Plays the desktop client's part: args are host, port, user and password.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new KNmSuent();
            server.Set_Appserver(args[0], args[1]);
            // A result of 1 means the login was refused; the error text is printed and the process
            // exits with code 1 before any other call.
            if (server.ProgramLogin(new object[] { args[2], args[3] }, out _, out string error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }

            Console.WriteLine("Server date: " + server.BuscarFechaServidor());

            object ownerData = null;
            server.AS_ApplyUpdates("Example", Encoding.UTF8.GetBytes("Hello from the example"), 0, out int errorCount, ref ownerData);
            object parameters = DBNull.Value;
            var packet = (byte[])server.AS_GetRecords("Example", -1, out int recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("Fetched back: " + Encoding.UTF8.GetString(packet));

            server.Dispose();
            return 0;
        }
    }
}
