// A plain stand-in for the app server: it keeps everything in memory and logs each call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmSuentBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        // Provider data is shared by all sessions; login and company belong to one session.
        static readonly Dictionary<string, object> Packets = new Dictionary<string, object>();
        static readonly Dictionary<string, object> ProviderParams = new Dictionary<string, object>();

        string user;
        string company;

        /// <summary>
        /// Writes the call's line and refuses every call but ProgramLogin before a login.
        /// </summary>
        void Call(string operation, params object[] args)
        {
            Console.WriteLine(operation + " user=" + user + " company=" + company + " args=" + Show(args));
            if (user == null && operation != nameof(ProgramLogin))
                throw new FaultException("No session is open: log in first");
        }

        static string Show(object value) =>
            value is object[] items ? "{" + string.Join(", ", items.Select(Show)) + "}"
            : value is byte[] bytes ? "byte[" + bytes.Length + "]"
            : value is string text ? "\"" + text + "\"" : value?.ToString() ?? "null";

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call(nameof(ProgramLogin), pDataIN);
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pDataOUT = new object[0];
                pStError = "The user or password is wrong";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call(nameof(Generic), pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call(nameof(BuscarFechaServidor));
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg) => Call(nameof(ActualizarSalidas), pStCodProg);

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call(nameof(BuscarPathProgramaArreglo), pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(code => (object)("programas/" + code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call(nameof(GenerarRMT), pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call(nameof(AsignaEmpresa), pDataIN);
            company = pDataIN[0]?.ToString();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call(nameof(EjecutarSQL), pDataIN);
            var sql = pDataIN[0] as string;
            if (string.IsNullOrEmpty(sql))
            {
                pDataOUT = new object[0];
                pStError = "There is no SQL to run";
                return 1;
            }
            pDataOUT = new object[] { sql };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call(nameof(AS_ApplyUpdates), ProviderName, Delta, MaxErrors, OwnerData);
            lock (Packets) Packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call(nameof(AS_GetRecords), ProviderName, Count, Options, CommandText, Params, OwnerData);
            object packet;
            lock (Packets) Packets.TryGetValue(ProviderName, out packet);
            RecsOut = packet == null ? 0 : 1;
            return packet;
        }

        public object AS_GetProviderNames()
        {
            Call(nameof(AS_GetProviderNames));
            lock (Packets) return string.Join(";", Packets.Where(p => p.Value != null).Select(p => p.Key));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call(nameof(AS_Execute), ProviderName, CommandText, Params, OwnerData);
            lock (ProviderParams) ProviderParams[ProviderName] = Params;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call(nameof(AS_GetParams), ProviderName, OwnerData);
            object value;
            lock (ProviderParams) ProviderParams.TryGetValue(ProviderName, out value);
            return value;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call(nameof(AS_DataRequest), ProviderName, Data);
            return Data[0];
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call(nameof(AS_RowRequest), ProviderName, Row, RequestType, OwnerData);
            return Row;
        }
    }
}
