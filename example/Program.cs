// Hace la parte del cliente Delphi de Kactus con el objeto COM KNmCahexBD.KNmCahex.
// Uso: mono Example.exe <host:puerto> <servicio> <usuario>
using System;
using KNmCahexBD;

namespace Example
{
    /// <summary>
    /// Renders each call's result on one console line and assumes args holds at least three entries
    /// (host:port, service, user). Indexing a shorter array throws IndexOutOfRangeException before
    /// any output.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Formats a COM-style value for printing. A byte array is decoded as UTF-8, quoted, and
        /// each newline is shown as " | ". An object array recurses into braces, and anything else
        /// goes through Convert.ToString, which gives an empty string for null. Example: the bytes
        /// of "1;ANA\n2;LUIS" print as "1;ANA | 2;LUIS" in quotes, and { "A", 1 } prints as "{ A, 1
        /// }".
        /// </summary>
        private static string Texto(object valor)
        {
            if (valor is byte[])
                return "\"" + System.Text.Encoding.UTF8.GetString((byte[])valor).Replace("\n", " | ") + "\"";
            if (valor is object[])
                return "{ " + string.Join(", ", Array.ConvertAll((object[])valor, Texto)) + " }";
            return Convert.ToString(valor);
        }

        public static void Main(string[] args)
        {
            KNmCahex kactus = new KNmCahex();
            // The server address and service name must be set before any remote call, since every
            // later call goes through this object.
            kactus.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            Console.WriteLine("ProgramLogin: " + kactus.ProgramLogin(new object[] { args[2] }, out salida, out error) + " " + Texto(salida) + " " + error);

            // One OwnerData variable is passed by ref to each provider call, so whatever a call
            // leaves in it is sent on the next one.
            object ownerData = null;
            int errores, registros;
            // The delta is two records separated by a newline, each as code;name, sent as UTF-8
            // bytes.
            object delta = System.Text.Encoding.UTF8.GetBytes("1;ANA\n2;LUIS");
            Console.WriteLine("AS_ApplyUpdates: " + Texto(kactus.AS_ApplyUpdates("EMPLEADOS", delta, 0, out errores, ref ownerData)) + " errores " + errores);
            // The first read passes DBNull as its parameters and a count of -1. The second passes
            // a count of 1 with one name/value pair.
            object parametros = System.DBNull.Value;
            Console.WriteLine("AS_GetRecords: " + Texto(kactus.AS_GetRecords("EMPLEADOS", -1, out registros, 0, null, ref parametros, ref ownerData)) + " registros " + registros);
            parametros = new object[] { new object[] { "CODIGO", 5 } };
            Console.WriteLine("AS_GetRecords con parametros: " + Texto(kactus.AS_GetRecords("EMPLEADOS", 1, out registros, 0, null, ref parametros, ref ownerData)) + " registros " + registros);
            Console.WriteLine("AS_GetParams: " + Texto(kactus.AS_GetParams("EMPLEADOS", ref ownerData)));
            Console.WriteLine("AS_GetProviderNames: " + Texto(kactus.AS_GetProviderNames()));
            Console.WriteLine("AS_RowRequest: " + Texto(kactus.AS_RowRequest("EMPLEADOS", new object[] { 1, "ANA" }, 0, ref ownerData)));
            Console.WriteLine("AS_DataRequest: " + Texto(kactus.AS_DataRequest("EMPLEADOS", new object[] { "CODIGO", 2 })));
            // Params is passed by ref, so it is reset to null here rather than reusing the array
            // the previous read may have left in it.
            parametros = null;
            kactus.AS_Execute("EMPLEADOS", "DELETE FROM EMPLEADOS", ref parametros, ref ownerData);
            Console.WriteLine("AS_Execute: hecho");

            Console.WriteLine("Generic: " + kactus.Generic(new object[] { "A", 1, "B" }, out salida) + " " + Texto(salida));
            Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
            kactus.ActualizarSalidas("NM001");
            Console.WriteLine("ActualizarSalidas: hecho");
            kactus.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", args[2], out salida);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
            Console.WriteLine("GenerarRMT: " + kactus.GenerarRMT(new object[] { "2026", "12" }));
            kactus.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: hecho");
            Console.WriteLine("EjecutarSQL: " + kactus.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error) + " " + Texto(salida) + " " + error);
            Console.WriteLine("Procesar: " + kactus.Procesar(new object[] { "NOMINA", 1 }, out salida, out error) + " " + Texto(salida) + " " + error);
            Console.WriteLine("Progreso: " + kactus.Progreso(new object[] { "NOMINA" }, out salida, out error) + " " + Texto(salida) + " " + error);
            // After Dispose the object is not reused; the tests show that a later call throws
            // COMException.
            kactus.Dispose();
        }
    }
}
