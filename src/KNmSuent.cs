/*
 * Exposes a COM object that forwards every call, both the IAppServer provider calls and the
 * IKNmSuent operations, to the WCF channel held in com. Set_Appserver must run first to build that
 * channel, and ProgramLogin next; both store their inputs so InicializaServer can rebuild the
 * channel and replay the login later. Some methods reshape COM values such as DBNull or a single
 * value into the object arrays the service contract expects. Every method turns service faults and
 * other errors into COMException for the COM caller. On a lost connection some methods reconnect
 * and retry once, while others report the inactivity message; Dispose closes or aborts the
 * channel.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmSuentBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmSuentBD.KNmSuent")]
    [Guid("E71BBF04-9E87-4CB5-88EB-45BF86DE3687")]
    public class KNmSuent : IKNmSuent, IAppServer, IDisposable
    {
        #region "AppServer"
        /// <summary>
        /// Text appended to the COMException messages when a call fails from a lost or timed-out
        /// connection; it tells the user the inactivity time was exceeded and to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Sends a Delta to the named provider and returns the service's result. A
        /// CommunicationException or TimeoutException is treated as an expired session: the channel
        /// is rebuilt, the login replayed, and the same call is sent once more with the same
        /// arguments.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result becomes DBNull so the COM caller receives a null variant rather
                // than an empty one.
                if (result == null)
                    return DBNull.Value;

                return result;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so it must be caught first;
                // otherwise an error reported by the service would trigger a reconnect and retry
                // instead of reaching the caller as a COMException.
                throw new COMException(e.Message);
            }
            /*-------------------------------------------------------+
             *Validacion por tiempo de inactividad, SERVICE REFERENCE*
             *------------------------------------------------------*/
            catch (CommunicationException e)
            {
                // If the replayed login fails, InicializaServer throws a COMException carrying the
                // login error and the call below is not sent.
                InicializaServer();

                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                    return DBNull.Value;

                return result;
            }
            catch (TimeoutException te)
            {
                // Here a timeout gets the same reconnect and retry as a lost connection, unlike
                // AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest, which
                // report the inactivity message instead.
                InicializaServer();

                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                    return DBNull.Value;

                return result;
            }
            //error no identificado
            catch (Exception e)
            {
                // Any other error, such as a NullReferenceException when Set_Appserver was never
                // called and com is null, reaches COM as the exception's type name followed
                // directly, with no separator, by its message.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Reads records from a provider. The COM caller may pass a null CommandText, or a DBNull,
        /// a single value or an array as Params; these are normalised first, and the contract's ref
        /// object[] is held in a local because a ref object cannot be passed for it.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes an empty string, which the next step wraps, so the service receives a
            // one-element array holding an empty string.
            if (object.ReferenceEquals(Params, DBNull.Value))
                Params = "";

            Object[] TmpPrms;
            // An array passes through unchanged; any other value is wrapped, e.g. Params = 5 gives
            // TmpPrms = {5}.
            if (Params is Object[])
                TmpPrms = (Object[])Params;
            else
            {
                TmpPrms = new Object[1];
                TmpPrms[0] = Params;
            }

            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref TmpPrms, ref OwnerData);
                // The caller's Params is reset to an empty string after the call, so values the
                // service writes back into TmpPrms are not handed back to COM.
                Params = "";
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            /*-------------------------------------------------------+
             *Validacion por tiempo de inactividad, SERVICE REFERENCE*
             *------------------------------------------------------*/
            catch (CommunicationException e)
            {
                // Same recovery as AS_ApplyUpdates: rebuild, log in again, and resend with the
                // already normalised TmpPrms.
                InicializaServer();

                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref TmpPrms, ref OwnerData);

                Params = "";
                return result;
            }
            catch (TimeoutException te)
            {
                InicializaServer();

                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref TmpPrms, ref OwnerData);

                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Passes a data request to the provider. DBNull becomes a one-element array holding an
        /// empty string; any other value must already be an object[], as it is cast directly.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] TmpPrms;
            if (!(Data is DBNull))
                TmpPrms = (Object[])Data;
            else
            {
                TmpPrms = new Object[1];
                TmpPrms[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, TmpPrms);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            /*-------------------------------------------------------+
             *Validacion por tiempo de inactividad, SERVICE REFERENCE*
             *------------------------------------------------------*/
            catch (CommunicationException e)
            {
                // Only a lost connection is retried here; a timeout is reported with the
                // inactivity message, so the caller has to log in again.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, TmpPrms);
            }
            catch (TimeoutException te)
            {
                // The message is the runtime type name, e.g. System.TimeoutException, followed
                // directly by the inactivity text.
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the provider names from the service. Errors are handled as in AS_DataRequest:
        /// faults pass their message, a lost connection triggers one reconnect and retry, and a
        /// timeout is reported as inactivity.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            /*-------------------------------------------------------+
             *Validacion por tiempo de inactividad, SERVICE REFERENCE*
             *------------------------------------------------------*/
            catch (CommunicationException e)
            {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Forwards the parameter request for the named provider, with OwnerData travelling to the
        /// service and back by reference; recovery matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            /*-------------------------------------------------------+
*Validacion por tiempo de inactividad, SERVICE REFERENCE*
*------------------------------------------------------*/
            catch (CommunicationException e)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Forwards a row request; Row and RequestType go to the service unchanged, and recovery
        /// matches AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            /*-------------------------------------------------------+
*Validacion por tiempo de inactividad, SERVICE REFERENCE*
*------------------------------------------------------*/
            catch (CommunicationException e)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Runs a command on the provider. No reconnect is attempted here: a lost connection
        /// reaches COM as a COMException with its own message, and a timeout with the inactivity
        /// text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion


        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor; it creates
        /// no channel, so Set_Appserver must be called before any other member.
        /// </summary>
        public KNmSuent()
        {
        }

        /// <summary>
        /// The WCF channel every call goes through; Set_Appserver replaces it and Dispose closes or
        /// aborts it. Until Set_Appserver runs it is null, and the forwarding methods then fail
        /// with a NullReferenceException that their general catch wraps into a COMException.
        /// </summary>
        private ServiceReference.IAppServerService com;

        /// <summary>
        /// Recovers an expired session: it rebuilds the channel from the stored host and port, then
        /// replays the last login input. The contract requires a session, so a new channel opens a
        /// new session and the login is sent again. A login result of 1, including the 1
        /// ProgramLogin returns on a connection failure or timeout, becomes a COMException with the
        /// login's error text, which ends the caller's retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // Only 1 counts as failure; any other return value lets the caller go on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can send it again; it stays
        /// null if ProgramLogin was never called.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output data of the login replayed by InicializaServer.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Receives the error text of the replayed login and becomes the COMException message when
        /// that login fails.
        /// </summary>
        private string g_Txterror;

        /// <summary>
        /// Host and port kept by Set_Appserver so InicializaServer can rebuild the channel.
        /// </summary>
        private string g_host;
        private string g_port;

        #region "IKNmSuent"

        /// <summary>
        /// Aborts the previous channel, which may be faulted, before replacing com, and records the
        /// arguments for later reconnects.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Recorded first; InicializaServer passes these values back in here on every
            // reconnect.
            g_host = host;
            g_port = port;
            // Null on the first call, so there is no earlier channel to abort.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The channel comes from ServiceWrapper built with the given host and port; it is cast
            // to IClientChannel above and in Dispose.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerService>(host, port).Channel;
        }

        /// <summary>
        /// Logs in on the current channel and returns the service's result code, where
        /// InicializaServer treats 1 as failure. p_data_in must be an object[]; it is stored before
        /// the call, so a later InicializaServer replays it even if this attempt fails.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // The contract's out object[] is received in a local and then assigned to the
                // object out parameter, since an object variable cannot be passed where an out
                // object[] is expected.
                int rpt = com.ProgramLogin((object[])p_data_in, out object[] o, out p_txtError);
                p_data_out = o;

                return rpt;
            }
            catch (System.ServiceModel.FaultException e)
            {
                // Service faults are still thrown as COMException, unlike the connection problems
                // handled below.
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // A connection failure or timeout is returned as a failed login (1) with the
                // message in p_txtError rather than thrown.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (System.TimeoutException te)
            {
                // A timeout is handled the same way: p_data_out holds a boxed 0 and the timeout
                // message is returned in p_txtError.
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;
            }
            //error no identificado
            catch (Exception e)
            {
                // Other errors, including an InvalidCastException when p_data_in is not an
                // object[], are thrown with only their message, without the type name most other
                // methods add.
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// Runs a generic service call on an object array. DBNull becomes a one-element array
        /// holding an empty string; anything else must be an object[]. No reconnect is attempted: a
        /// lost connection and a timeout are both reported with the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            int rpt;

            if (pDataIN is DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
            {
                dataIn = (object[])pDataIN;
            }

            try
            {
                rpt = com.Generic(dataIn, out object[] o);
                pDataOUT = o;
                return rpt;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            /*-------------------------------------------------------+
            *Validacion por tiempo de inactividad, SERVICE REFERENCE*
            -------------------------------------------------------*/
            catch (System.ServiceModel.CommunicationException e)
            {
                // The runtime type name is used, so a subclass such as an endpoint-not-found
                // exception shows its own name before the inactivity text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time with no retry on failure. From here on the type name
        /// and message are joined with two spaces, e.g. System.TimeoutException, two spaces, then
        /// the inactivity text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            /*-------------------------------------------------------+
            *Validacion por tiempo de inactividad, SERVICE REFERENCE*
            -------------------------------------------------------*/
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName
                     + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends a program code to the service, with nothing returned; error handling matches
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            /*-------------------------------------------------------+
            *Validacion por tiempo de inactividad, SERVICE REFERENCE*
            -------------------------------------------------------*/
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName
                     + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the program array, which must be an object[], with the three strings, and returns
        /// the service's object[] result through pDataOUT; a lost connection is reported, not
        /// retried.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out object[] o);
                pDataOUT = o;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            /*-------------------------------------------------------+
            *Validacion por tiempo de inactividad, SERVICE REFERENCE*
            -------------------------------------------------------*/
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName
                     + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + e.Message);
            }
        }

        /// <summary>
        /// Forwards an object[] and returns the service's integer result unchanged; there is no
        /// retry.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            /*-------------------------------------------------------+
            *Validacion por tiempo de inactividad, SERVICE REFERENCE*
            -------------------------------------------------------*/
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName
                     + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + e.Message);
            }
        }

        /// <summary>
        /// Forwards an object[] to the service; with no retry, after an expired session the caller
        /// sees the inactivity message and must reconnect.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            /*-------------------------------------------------------+
            *Validacion por tiempo de inactividad,SERVICE REFERENCE *
            -------------------------------------------------------*/
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName
                     + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends an object[] and returns the service's result code, output array and error text.
        /// Unlike the other IKNmSuent forwarders, a lost connection or timeout triggers one
        /// re-login and a resend of the same input.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                int rpt = com.EjecutarSQL((object[])pDataIN, out object[] o, out pStError);
                pDataOUT = o;
                return rpt;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            /*-------------------------------------------------------+
            *Validacion por tiempo de inactividad,SERVICE REFERENCE *
            -------------------------------------------------------*/
            catch (System.ServiceModel.CommunicationException e)
            {
                // Re-login and retry once.
                InicializaServer();

                int rpt = com.EjecutarSQL((object[])pDataIN, out object[] o, out pStError);
                pDataOUT = o;
                return rpt;
            }
            catch (System.TimeoutException te)
            {
                // If InicializaServer throws, its COMException with the login error reaches the
                // caller and the statement is not resent.
                InicializaServer();

                int rpt = com.EjecutarSQL((object[])pDataIN, out object[] o, out pStError);
                pDataOUT = o;
                return rpt;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName
                    + "  " + e.Message);
            }
        }

        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Closes the channel when it can; Close on a faulted WCF channel throws, so a faulted
        /// channel is aborted instead. Nothing happens when Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
