/*
 * Exposes a COM object that forwards each call to a WCF channel of
 * ServiceReference.IBridgeService. On the way in it turns COM variants into object arrays, and on
 * the way out it turns WCF failures into COMException. Set_Appserver must run first, since it
 * builds the channel every other method uses. ProgramLogin should follow, because the login
 * payload it stores is what InicializaServer replays. After a communication or timeout error, some
 * methods rebuild the channel through InicializaServer and repeat the call once, while others
 * return a zero status or throw with the fixed session-expiry text in Message.
 */
using System;
using Midas;
using System.Runtime.InteropServices;


namespace KNmCahexBD
{
    /// <summary>
    /// The fixed Guid and ProgId identify the class to COM clients. AutoDual publishes a class
    /// interface that can be called both through IDispatch and through its vtable.
    /// </summary>
    [Guid("131BF1A4-D555-47CF-B5F1-99640A7C3AEC")]
    [ProgId("KNmCahexBD.KNmCahex")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    
    public class KNmCahex :IKNmCahex, IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed session-expiry text, reported in place of the exception's own text when a
        /// communication or timeout error is not retried. Some handlers join it to the exception
        /// type name with no separator, others with two spaces.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel created by Set_Appserver and replaced by each reconnection. It is null until
        /// Set_Appserver runs, and Dispose closes or aborts whichever channel it holds last.
        /// </summary>
        private ServiceReference.IBridgeService com;
        
        /// <summary>
        /// Payload saved by ProgramLogin; InicializaServer sends it again after the channel is
        /// rebuilt, so reconnection reuses the last payload passed to ProgramLogin.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the outputs of the login replayed in InicializaServer; g_Txterror
        /// becomes the COMException text when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and service last given to Set_Appserver, kept so InicializaServer can rebuild the
        /// channel with the same endpoint values.
        /// </summary>
        private string g_Servidor;
        private string g_Servicio;



        #region Proxy del servidor

        /// <summary>
        /// Returns System.DBNull.Value instead of null, so a COM client receives a Null variant
        /// rather than an empty one. A CommunicationException or TimeoutException causes one
        /// reconnection and one repeat of the call. That repeat runs inside the catch block, so any
        /// exception it raises leaves the method as its original type, not as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object o;
            try
            {
                o = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (o == null) return System.DBNull.Value;
                else return o;
            }
            catch (System.ServiceModel.FaultException e)
            {
                // A FaultException carries the server's own error, so its message is passed
                // through without the type-name prefix used in most other handlers.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                o = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (o == null)
                    return System.DBNull.Value;
                else
                    return o;
            }
            catch (System.TimeoutException e)
            {
                InicializaServer();
                o = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (o == null)
                    return System.DBNull.Value;
                else
                    return o;
            }
            catch (System.Exception e) { 
                // Any other failure is wrapped with the exception type name prepended directly to
                // its message, including the NullReferenceException raised when Set_Appserver has
                // not run.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The WCF contract needs Params as an object array, so a COM Null or a scalar is
        /// normalized first. For example, DBNull becomes { "" }, the string "x" becomes { "x" },
        /// and an object[] of two items is passed as is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, 
                                 ref object Params, ref object OwnerData)
        {
            #region verifica nulos
            if (CommandText == null)
                CommandText = "";

            if (Params is System.DBNull)
                Params = "";

            object[] paraArreglo;
            if ((Params is object[]) && (!(Params is System.DBNull)) )
                paraArreglo = (object[])Params;
            else
            {
                paraArreglo = new object[1];
                paraArreglo[0] = Params;
            }
            #endregion
            object o;
            try {
                o = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paraArreglo, ref OwnerData);
                // Params is reset to an empty string after every call that returns. Whatever the
                // server writes back into paraArreglo therefore never reaches the COM caller,
                // while RecsOut and OwnerData are passed back.
                Params = "";
                return o;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Both communication and timeout errors lead to a reconnection and a single
                // repeat, using the array that was already normalized.
                InicializaServer();
                o = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paraArreglo, ref OwnerData);
                Params = "";
                return o;
            }
            catch (System.TimeoutException e)
            {
                InicializaServer();
                o = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paraArreglo, ref OwnerData);
                Params = "";
                return o;
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must already be an object array unless it is DBNull, which becomes { "" }. The cast
        /// runs before the try, so any other non-array value throws InvalidCastException directly
        /// instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] paraArreglo;
            if (!(Data is System.DBNull))
                paraArreglo = (object[])Data;
            else
            {
                paraArreglo = new object[1];
                paraArreglo[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, paraArreglo);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Only a CommunicationException leads to reconnection here; a TimeoutException is
                // reported as the type name followed by the session-expiry text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, paraArreglo);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName+e.Message);
            }
        }

        /// <summary>
        /// Uses the same pattern as AS_DataRequest: reconnect and repeat once on a communication
        /// error, and report the session-expiry text on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded without normalization, unlike Data in AS_DataRequest, because the
        /// contract accepts a plain object here.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// There is no reconnection in this method. A communication error is converted straight to
        /// a COMException with its own message, and Params and OwnerData come back as the server
        /// set them.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the channel with the saved server and service, then replays the saved login
        /// payload through ProgramLogin. Only a return value of 1 raises a COMException with the
        /// login error. ProgramLogin returns 0 when its own call hits a communication or timeout
        /// error, so that case does not throw here, and the caller's retry goes ahead on the new
        /// channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// Stores both values so InicializaServer can reuse them, then keeps only the Channel of
        /// the ServiceWrapper built from them.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_Servidor = pStServidor;
            g_Servicio = pStServicio;
            com = (new KactusDiscovery.ServiceWrapper<ServiceReference.IBridgeService>(pStServidor,pStServicio)).Channel;
        }
        #region Definiciones funciones
        
        /// <summary>
        /// Saves p_data_in first, so even a failed login leaves the payload for later
        /// reconnections, and the status comes straight from the server. A communication or timeout
        /// error is not thrown: the method returns 0, with p_data_out set to a boxed 0 and
        /// p_txtError holding the exception message. A non-array p_data_in fails the cast inside
        /// the try and surfaces as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int i = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return i;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as { "" }, and any other value must be an object array; this cast
        /// runs before the try. Communication and timeout errors are not retried and are reported
        /// as the type name plus the session-expiry text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] paraArreglo;
            if (pDataIN is System.DBNull)
            {
                paraArreglo = new object[1];
                paraArreglo[0] = "";
            }
            else
                paraArreglo = (object[])pDataIN;
            try
            {
                object[] pDataOUTAux;
                int i = com.Generic(paraArreglo, out pDataOUTAux);
                pDataOUT = pDataOUTAux;
                return i;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time as the remote call gives it. In this method and in
        /// the ones down to AsignaEmpresa, errors other than faults are reported with no
        /// reconnection, as the type name, two spaces, and then either the session-expiry text or
        /// the exception message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object array, and the array the server fills is handed back
        /// through pDataOUT. A non-array value fails inside the try and is reported as a
        /// COMException beginning with System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pArrProgramaAux = (object[])pArrPrograma;
                object[] pDataOUTAux;
                com.BuscarPathProgramaArreglo(pArrProgramaAux, pStParams, pStTipUsua, pStCodUsua, out pDataOUTAux);
                pDataOUT = pDataOUTAux;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's integer result unchanged; pDataIN is cast inside the try, so a
        /// non-array input also ends as a COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] paraArreglo = (object[])pDataIN;
                return com.GenerarRMT(paraArreglo);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the array without reading any result; failures are reported the same way as in
        /// GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] paraArreglo = (object[])pDataIN;
                com.AsignaEmpresa(paraArreglo);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        /// <summary>
        /// pDataOUTAux and i are declared outside the try so the retry paths can assign them. The
        /// cast of pDataIN is repeated inside each catch because the variable declared in the try
        /// is out of scope there. An exception from the retried call is not converted.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pDataOUTAux;
            int i;
            try
            {
                object[] paraArreglo = (object[])pDataIN;
                i = com.EjecutarSQL(paraArreglo, out pDataOUTAux, out pStError);
                pDataOUT = pDataOUTAux;
                return i;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                object[] paraArreglo = (object[])pDataIN;
                i = com.EjecutarSQL(paraArreglo, out pDataOUTAux, out pStError);
                pDataOUT = pDataOUTAux;
                return i;

            }
            catch (System.TimeoutException e)
            {
                InicializaServer();
                object[] paraArreglo = (object[])pDataIN;
                i = com.EjecutarSQL(paraArreglo, out pDataOUTAux, out pStError);
                pDataOUT = pDataOUTAux;
                return i;

            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// For errors other than faults this follows ProgramLogin: there is no retry, the status is
        /// 0, pDataOut is a boxed 0 and pStError holds the exception message.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] paraArreglo = (object[])pDataIn;
                object[] pDataOutAux;
                int i =com.Procesar(paraArreglo, out pDataOutAux, out pStError);
                pDataOut = pDataOutAux;
                return i;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch(System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Follows the EjecutarSQL pattern: one reconnection and one repeat after a communication
        /// or timeout error, with the input cast again inside each catch.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            object[] pDataOutAux;
            int i;
            try
            {
                object[] pDataInAux = (object[])pDataIn;
                i = com.Progreso(pDataInAux, out pDataOutAux, out pStError);
                pDataOut = pDataOutAux;
                return i;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                object[] pDataInAux = (object[])pDataIn;
                i = com.Progreso(pDataInAux, out pDataOutAux, out pStError);
                pDataOut = pDataOutAux;
                return i;
            }
            catch (System.TimeoutException e)
            {
                InicializaServer();
                object[] pDataInAux = (object[])pDataIn;
                i = com.Progreso(pDataInAux, out pDataOutAux, out pStError);
                pDataOut = pDataOutAux;
                return i;
            }
            catch (System.Exception e) {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion
        #region "Eventos de las coneciones"
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        #region Proxy "Dispose" Interface

        /// <summary>
        /// Closes the channel normally but aborts it when it is Faulted, because Close on a faulted
        /// WCF channel throws. The cast to IClientChannel relies on com being the channel proxy
        /// that Set_Appserver produced.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();

                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }

        #endregion
    }
}
