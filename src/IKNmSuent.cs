/*
 * Declares the COM-visible operations, under a fixed interface GUID, that KNmSuent forwards to the
 * remote service: choosing the host and port, logging in, and calls passing loosely typed object
 * data in and out, with Set_Appserver building the connection the others use.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmSuentBD
{
    [ComVisible(true)]
    [Guid("1E6F1AF7-B1DF-4609-AD68-64131F024CFB")]
    public interface IKNmSuent
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
    }
}
