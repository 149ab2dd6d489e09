// Stand-in for the Kactus application server: the WCF service behind the contract IKNmCahexWCF
// (KNmCahexBD.ServiceReference.IBridgeService), hosted with ServiceHost on net.tcp.
// Its answers come from its input; it writes one line for each call it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using KNmCahexBD.ServiceReference;

namespace KNmCahexWCF
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string direccion = args.Length > 0 ? args[0] : "127.0.0.1:8733";
            string servicio = args.Length > 1 ? args[1] : "KNmCahexWCF";
            Servidor.Abrir(direccion, servicio);
            Console.WriteLine("Servidor de aplicaciones en net.tcp://" + direccion + "/" + servicio);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }

    // IncludeExceptionDetailInFaults: Mono solo pone el mensaje de la FaultException en la falla que envia con esta opcion.
    [System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IBridgeService
    {
        // Tablas y parametros de cada proveedor, compartidos por todas las sesiones.
        private static Dictionary<string, List<string>> tablas = new Dictionary<string, List<string>>();
        private static Dictionary<string, object[]> parametros = new Dictionary<string, object[]>();

        private string usuario;

        public static System.ServiceModel.ServiceHost Abrir(string direccion, string servicio)
        {
            System.ServiceModel.ServiceHost host = new System.ServiceModel.ServiceHost(typeof(Servidor));
            System.ServiceModel.Description.ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IBridgeService),
                new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None),
                "net.tcp://" + direccion + "/" + servicio);
            KactusDiscovery.SerializadorTiposConocidos.Aplicar(endpoint);
            host.Open();
            return host;
        }

        // Escribe la linea de cada llamada; toda operacion menos BuscarFechaServidor y ProgramLogin exige sesion iniciada.
        private void Recibir(string operacion, params object[] datos)
        {
            Console.WriteLine(operacion + " " + string.Join(" ", datos));
            if (usuario == null && operacion != "BuscarFechaServidor" && operacion != "ProgramLogin")
                throw new System.ServiceModel.FaultException("sesion no iniciada");
        }

        private static List<string> Tabla(string ProviderName)
        {
            List<string> tabla;
            if (!tablas.TryGetValue(ProviderName, out tabla))
                throw new System.ServiceModel.FaultException("proveedor desconocido: " + ProviderName);
            return tabla;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName);
            string[] registros = System.Text.Encoding.UTF8.GetString((byte[])Delta).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            lock (tablas)
            {
                if (!tablas.ContainsKey(ProviderName))
                    tablas[ProviderName] = new List<string>();
                tablas[ProviderName].AddRange(registros);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibir("AS_GetRecords", ProviderName, Count);
            lock (tablas)
            {
                List<string> registros = Tabla(ProviderName);
                registros = Count == -1 ? registros : registros.Take(Count).ToList();
                parametros[ProviderName] = Params;
                RecsOut = registros.Count;
                return System.Text.Encoding.UTF8.GetBytes(string.Join("\n", registros));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibir("AS_DataRequest", ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            lock (tablas)
                return string.Join(",", tablas.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibir("AS_GetParams", ProviderName);
            lock (tablas)
            {
                Tabla(ProviderName);
                object[] valor;
                parametros.TryGetValue(ProviderName, out valor);
                return valor;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibir("AS_RowRequest", ProviderName, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibir("AS_Execute", ProviderName, CommandText);
            lock (tablas)
                Tabla(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("ProgramLogin", pDataIN);
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "falta el usuario";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma);
            pDataOUT = pArrPrograma.Select(codigo => (object)(codigo + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", pDataIN);
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "falta la sentencia SQL";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Recibir("Procesar", pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Recibir("Progreso", pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }
}
