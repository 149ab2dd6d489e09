/*
 * Declares the COM-visible contract that KNmCahex implements, so COM clients can call the bridge
 * operations. Payloads travel as plain object values, and the implementation casts them to object
 * arrays before forwarding them.
 */
using System;

namespace KNmCahexBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("7A58E7BF-1DCA-4DC7-8796-DDD3285D74DB")]
    public interface IKNmCahex
    {
        void Set_Appserver(string pStServidor, string pStServicio);
        /// <summary>
        /// Returns the remote status code; InicializaServer treats a result of 1 as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
