using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace KNmSuentBD.Tests
{
    public class KNmSuentTests
    {
        // A host for each test, left open: Mono's listener loses a client that connects while it
        // closes an earlier session, and closing a host can crash the process.
        readonly AppServerFixture server = new AppServerFixture();

        /// <summary>
        /// Logs in as ana/secret unless login is false, so the login tests can start from a client
        /// with no session; a login that does not return 0 fails the test here.
        /// </summary>
        KNmSuent Connect(bool login = true)
        {
            var client = new KNmSuent();
            client.Set_Appserver("localhost", server.Port.ToString());
            if (login)
                Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out _, out _));
            return client;
        }

        [Fact]
        public void ProgramLogin_AcceptsGoodDataAndReturnsOneForBadData()
        {
            using var client = Connect(false);

            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out object accepted, out string noError));
            // The stub's out array comes back through the client as an object that holds an
            // object[] with just the user name.
            Assert.Equal(new object[] { "ana" }, (object[])accepted);
            Assert.Equal("", noError);

            // An empty password makes the stub return 1 with its message, and the client passes
            // both through unchanged.
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out _, out string error));
            Assert.Equal("The user or password is wrong", error);
        }

        [Fact]
        public void CallBeforeLogin_GivesComExceptionWithTheServerFault()
        {
            using var client = Connect(false);

            // The stub refuses any call before ProgramLogin with a FaultException; the client
            // turns it into a COMException whose Message is the fault text.
            var e = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            Assert.Equal("No session is open: log in first", e.Message);
        }

        [Fact]
        public void Generic_ReturnsItems_AndSendsDBNullAsEmptyString()
        {
            using var client = Connect();

            Assert.Equal(2, client.Generic(new object[] { "a", 7 }, out object echoed));
            Assert.Equal(new object[] { "a", 7 }, (object[])echoed);

            // DBNull.Value as the whole data argument reaches the server as the one-item array
            // {""}, so the stub echoes that array and counts 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out echoed));
            Assert.Equal(new object[] { "" }, (object[])echoed);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerDate()
        {
            using var client = Connect();

            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramCalls_ReachTheServerWithTheirArguments()
        {
            using var client = Connect();

            client.ActualizarSalidas("NOM001");
            client.AsignaEmpresa(new object[] { "ACME" });
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
            client.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "p", "A", "ana", out object paths);

            Assert.Equal(new object[] { "programas/NOM001.exe", "programas/NOM002.exe" }, (object[])paths);
            // Order matters here: ActualizarSalidas runs before AsignaEmpresa, so its log line
            // shows an empty company, while GenerarRMT, called after it, logs company=ACME.
            Assert.Contains("ActualizarSalidas user=ana company= args={\"NOM001\"}", server.Log.ToString());
            Assert.Contains("GenerarRMT user=ana company=ACME args={1, 2, 3}", server.Log.ToString());
            Assert.Contains("args={{\"NOM001\", \"NOM002\"}, \"p\", \"A\", \"ana\"}", server.Log.ToString());

            // A string where the server expects an array fails with an InvalidCastException, and
            // that exception's name reaches the client inside the COMException message.
            var e = Assert.Throws<COMException>(() => client.BuscarPathProgramaArreglo("NOM001", "p", "A", "ana", out _));
            Assert.Contains("InvalidCastException", e.Message);
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheResultOrTheServerError()
        {
            using var client = Connect();

            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out object rows, out string noError));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])rows);
            Assert.Equal("", noError);

            Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out _, out string error));
            Assert.Equal("There is no SQL to run", error);
        }

        [Fact]
        public void ApplyUpdates_ThenGetRecordsAndProviderNames_FetchThePacketBack()
        {
            using var client = Connect();
            object ownerData = null;
            var packet = Encoding.UTF8.GetBytes("packet");

            // The stub returns null from AS_ApplyUpdates, and the client hands it back as
            // DBNull.Value.
            Assert.Same(DBNull.Value, client.AS_ApplyUpdates("Applied", packet, 0, out int errors, ref ownerData));
            Assert.Equal(0, errors);

            object parameters = 5;
            // The ref parameters go out as {5} and come back as "", so the second call below
            // starts again from DBNull.Value.
            Assert.Equal(packet, client.AS_GetRecords("Applied", -1, out int recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            client.AS_GetRecords("Applied", -1, out _, 0, "cmd", ref parameters, ref ownerData);
            // Each log line proves one conversion: the null command text is sent as "", and DBNull
            // parameters are sent as {""}.
            Assert.Contains("args={\"Applied\", -1, 0, \"\", {5}, null}", server.Log.ToString());
            Assert.Contains("args={\"Applied\", -1, 0, \"cmd\", {\"\"}, null}", server.Log.ToString());

            // The stub joins provider names with ';' and lists every name that holds a packet, so
            // other entries may appear beside Applied.
            Assert.Contains("Applied", ((string)client.AS_GetProviderNames()).Split(';'));
        }

        [Fact]
        public void DataRequest_RowRequest_AndExecuteThenGetParams_ReturnWhatTheServerGives()
        {
            using var client = Connect();
            object ownerData = null;

            Assert.Equal("x", client.AS_DataRequest("Data", new object[] { "x" }));
            // DBNull data is logged as {""}, and the stub returns that first item, so the client
            // gets "".
            Assert.Equal("", client.AS_DataRequest("Data", DBNull.Value));
            Assert.Contains("AS_DataRequest user=ana company= args={\"Data\", {\"\"}}", server.Log.ToString());

            Assert.Equal("row", client.AS_RowRequest("Data", "row", 1, ref ownerData));

            object parameters = "p1";
            client.AS_Execute("Executed", "cmd", ref parameters, ref ownerData);
            // The stub keeps parameters per provider name in a static table, so a later
            // AS_GetParams with the same name returns what AS_Execute stored.
            Assert.Equal("p1", client.AS_GetParams("Executed", ref ownerData));
        }

        [Fact]
        public void LostConnection_RetryingCallsLogInAgain_OthersThrow()
        {
            using var records = Connect();
            using var sql = Connect();
            using var plain = Connect();
            object ownerData = null, parameters = DBNull.Value;
            var packet = Encoding.UTF8.GetBytes("kept");
            records.AS_ApplyUpdates("Kept", packet, 0, out _, ref ownerData);
            // Restart ends all three sessions, but the stub's static packet table lives on in this
            // process, so "Kept" can still be read afterwards.
            server.Restart();
            // The log is cleared so that the ProgramLogin match below can only come from a login
            // made after the restart.
            server.Log.GetStringBuilder().Clear();

            // AS_GetRecords and EjecutarSQL both succeed on dead sessions: the client logs in
            // again with the stored ana/secret and repeats the call.
            Assert.Equal(packet, records.AS_GetRecords("Kept", -1, out _, 0, "", ref parameters, ref ownerData));
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 2" }, out object rows, out _));
            Assert.Equal(new object[] { "SELECT 2" }, (object[])rows);
            Assert.Contains("ProgramLogin user= company= args={\"ana\", \"secret\"}", server.Log.ToString());

            // Generic does not retry; its failure reaches the caller as a COMException whose text
            // contains "ingrese nuevamente".
            var e = Assert.Throws<COMException>(() => plain.Generic(new object[] { "a" }, out _));
            Assert.Contains("ingrese nuevamente", e.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            var client = Connect();
            // After Dispose, the next call fails with a COMException instead of reaching the
            // server.
            client.Dispose();

            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }
    }
}
