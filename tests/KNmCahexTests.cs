/*
 * Each test gets a fresh class instance, so the constructor opens a new in-process host on a fresh
 * port and logs in as "ana". Dispose then aborts that host. The stub keeps providers in static
 * dictionaries, so rows written by one test stay visible to later tests in the same process, and
 * each test that writes uses its own provider name. Server output goes to Console, which one test
 * captures.
 */
using System;
using KNmCahexBD;
using Xunit;

namespace Tests
{
    // Maneja KNmCahex como el ejemplo, contra el servidor de aplicaciones de stubs/KNmCahexWCF
    // hospedado en este proceso en un puerto libre de loopback.
    public class KNmCahexTests : IDisposable
    {
        private string direccion;
        private System.ServiceModel.ServiceHost host;
        private KNmCahex kactus = new KNmCahex();

        public KNmCahexTests()
        {
            // Binding to port 0 makes the OS pick a free port. The listener is stopped at once so
            // the service host can bind that same port.
            System.Net.Sockets.TcpListener libre = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            libre.Start();
            direccion = "127.0.0.1:" + ((System.Net.IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KNmCahexWCF.Servidor.Abrir(direccion, "KNmCahexWCF");
            kactus.Set_Appserver(direccion, "KNmCahexWCF");
            object salida;
            string error;
            // Logging in inside the constructor means every test starts with a session. The stub
            // rejects most operations until ProgramLogin succeeds.
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
        }

        public void Dispose()
        {
            // Abort tears the host down at once, without Close's graceful wait on open sessions.
            host.Abort();
        }

        /// <summary>
        /// Sends the records as UTF-8 bytes and asserts that no errors were counted before
        /// returning the server's result.
        /// </summary>
        private object Aplicar(string proveedor, string registros)
        {
            object ownerData = null;
            int errores;
            object resultado = kactus.AS_ApplyUpdates(proveedor, System.Text.Encoding.UTF8.GetBytes(registros), 0, out errores, ref ownerData);
            Assert.Equal(0, errores);
            return resultado;
        }

        /// <summary>
        /// Decodes the result as UTF-8. The cast fails if the call returns anything other than a
        /// byte array.
        /// </summary>
        private string Leer(string proveedor, int cuantos, ref object parametros, out int registros)
        {
            object ownerData = null;
            return System.Text.Encoding.UTF8.GetString((byte[])kactus.AS_GetRecords(proveedor, cuantos, out registros, 0, null, ref parametros, ref ownerData));
        }

        [Fact]
        public void ProgramLogin_SinUsuarioDevuelveElError()
        {
            object salida;
            string error;
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.Equal("falta el usuario", error);
        }

        [Fact]
        public void AplicaYLeeRegistros()
        {
            // The stub returns null from AS_ApplyUpdates, and through KNmCahex that null arrives
            // as DBNull.Value.
            Assert.Equal(System.DBNull.Value, Aplicar("EMPLEADOS", "1;ANA\n2;LUIS"));
            object parametros = System.DBNull.Value;
            int registros;
            // A count of -1 returns every stored row. A count of 1 goes through Take(1), giving
            // only "1;ANA" with RecsOut 1.
            Assert.Equal("1;ANA\n2;LUIS", Leer("EMPLEADOS", -1, ref parametros, out registros));
            Assert.Equal(2, registros);
            Assert.Equal("1;ANA", Leer("EMPLEADOS", 1, ref parametros, out registros));
            Assert.Equal(1, registros);
        }

        [Fact]
        public void PeticionesAlProveedor()
        {
            Aplicar("CARGOS", "1;JEFE");
            object parametros = new object[] { new object[] { "CODIGO", 5 } };
            int registros;
            Leer("CARGOS", -1, ref parametros, out registros);
            object ownerData = null;
            // AS_GetRecords stored these parameters for CARGOS, so AS_GetParams returns the same
            // nested array.
            Assert.Equal(new object[] { new object[] { "CODIGO", 5 } }, kactus.AS_GetParams("CARGOS", ref ownerData));
            Assert.Contains("CARGOS", ((string)kactus.AS_GetProviderNames()).Split(','));
            Assert.Equal(new object[] { 1, "JEFE" }, kactus.AS_RowRequest("CARGOS", new object[] { 1, "JEFE" }, 0, ref ownerData));
            Assert.Equal(new object[] { "CODIGO", 1 }, kactus.AS_DataRequest("CARGOS", new object[] { "CODIGO", 1 }));
            // DBNull sent as Data comes back as a one-element array holding an empty string.
            Assert.Equal(new object[] { "" }, kactus.AS_DataRequest("CARGOS", System.DBNull.Value));
            object comando = null;
            kactus.AS_Execute("CARGOS", "DELETE FROM CARGOS", ref comando, ref ownerData);
        }

        [Fact]
        public void Generic_DevuelveLoEnviado()
        {
            object salida;
            Assert.Equal(3, kactus.Generic(new object[] { "A", 1, "B" }, out salida));
            Assert.Equal(new object[] { "A", 1, "B" }, salida);
            // Generic maps a DBNull input the same way, so the echo is { "" }.
            kactus.Generic(System.DBNull.Value, out salida);
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void LlamadasQueSoloLleganAlServidor()
        {
            // Console is redirected to capture the lines the in-process server writes. The finally
            // block restores it even when an assertion fails.
            System.IO.TextWriter consola = Console.Out;
            System.IO.StringWriter lineas = new System.IO.StringWriter();
            Console.SetOut(lineas);
            try
            {
                kactus.ActualizarSalidas("NM001");
                kactus.AsignaEmpresa(new object[] { "EMP01" });
                // The stub answers GenerarRMT with the element count, 2 here.
                Assert.Equal(2, kactus.GenerarRMT(new object[] { "2026", "12" }));
            }
            finally
            {
                Console.SetOut(consola);
            }
            // Each server line is the operation name followed by its data joined with spaces.
            Assert.Contains("ActualizarSalidas NM001", lineas.ToString());
            Assert.Contains("AsignaEmpresa EMP01", lineas.ToString());
            Assert.Contains("GenerarRMT 2026 12", lineas.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UnaRutaPorPrograma()
        {
            object salida;
            kactus.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out salida);
            Assert.Equal(new object[] { "NM001.exe", "NM002.exe" }, salida);
        }

        [Fact]
        public void EjecutarSQL()
        {
            object salida;
            string error;
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("falta la sentencia SQL", error);
        }

        [Fact]
        public void ProcesarYProgreso()
        {
            object salida;
            string error;
            Assert.Equal(0, kactus.Procesar(new object[] { "NOMINA", 1 }, out salida, out error));
            Assert.Equal(new object[] { "NOMINA", 1 }, salida);
            Assert.Equal(0, kactus.Progreso(new object[] { "NOMINA" }, out salida, out error));
            Assert.Equal(new object[] { "NOMINA" }, salida);
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMException()
        {
            object parametros = System.DBNull.Value;
            int registros;
            // The server's FaultException text "proveedor desconocido: NO_EXISTE" arrives as a
            // COMException carrying the same message.
            System.Runtime.InteropServices.COMException e = Assert.Throws<System.Runtime.InteropServices.COMException>(() => Leer("NO_EXISTE", -1, ref parametros, out registros));
            Assert.Equal("proveedor desconocido: NO_EXISTE", e.Message);
        }

        [Fact]
        public void AS_GetRecords_ReconectaYVuelveAIniciarSesion()
        {
            Aplicar("CIUDADES", "1;BOGOTA");
            // The reopened host has no session for this client, so the read passing requires
            // KNmCahex to reconnect and log in again. The CIUDADES row survives because the stub's
            // tables are static.
            host.Close();
            host = KNmCahexWCF.Servidor.Abrir(direccion, "KNmCahexWCF");
            object parametros = System.DBNull.Value;
            int registros;
            Assert.Equal("1;BOGOTA", Leer("CIUDADES", -1, ref parametros, out registros));
        }

        [Fact]
        public void DespuesDeDispose_GenericLanzaCOMException()
        {
            // Once disposed, the object answers further calls with COMException.
            kactus.Dispose();
            object salida;
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => kactus.Generic(new object[] { "A" }, out salida));
        }
    }
}
