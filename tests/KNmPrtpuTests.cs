/*
 * Exercises KNmPrtpu against ServidorKNmPrtpu. The class fixture opens one host for every test
 * here. Each test calls Servidor.Cliente, which opens a new channel and so a new per-session
 * instance, logging in as ana/clave unless passed false. Records, commands and the company live in
 * that instance, so nothing written in one test is seen by another. The last tests check that
 * server faults and client-side casts surface as COMException, how DBNull is mapped, and that
 * Dispose closes the channel.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using KNmPrtpuBD;
using Xunit;

namespace KNmPrtpuBD.Tests
{
    /// <summary>
    /// KNmPrtpu's calls, each test on its own session of one stand-in server, then the rules that
    /// the calls rest on.
    /// </summary>
    public class KNmPrtpuTests : IClassFixture<Servidor>
    {
        private readonly Servidor servidor;

        public KNmPrtpuTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void Conectar_AbreElCanalEnLaDireccionDada()
        {
            // Connecting to the live host must succeed. Port 1 on localhost is expected to refuse,
            // and the SocketException must come from Set_Appserver itself, so the connection is
            // made there and not on the first call.
            servidor.Cliente(false).Dispose();
            Assert.Throws<SocketException>(() => new KNmPrtpu().Set_Appserver("localhost:1", "KNmPrtpuWCF"));
        }

        [Fact]
        public void ProgramLogin_DevuelveCodigoSalidaYError()
        {
            using (KNmPrtpu kn = servidor.Cliente(false))
            {
                object salida;
                string error;
                Assert.Equal(0, kn.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
                Assert.Equal(new object[] { "ana" }, salida);
                Assert.Equal("", error);

                // Wrong credentials are reported through the return code and the error text, not
                // by an exception.
                Assert.Equal(1, kn.ProgramLogin(new object[] { "ana", "otra" }, out salida, out error));
                Assert.Equal("Usuario o clave no válidos", error);
                // A bare string where an array is expected is expected to fail as a COMException.
                Assert.Throws<COMException>(() => kn.ProgramLogin("ana", out salida, out error));
            }
        }

        [Fact]
        public void LeerDatosDelProveedor()
        {
            using (KNmPrtpu kn = servidor.Cliente())
            {
                int errores, recs;
                object owner = null;
                kn.AS_ApplyUpdates("clientes", "Ana", 0, out errores, ref owner);
                kn.AS_ApplyUpdates("clientes", "Luis", 0, out errores, ref owner);
                object parametros = new object[] { 5 };
                // Count 1 keeps only the first record added, Ana, so recs is 1 and the packet
                // holds just that text.
                object paquete = kn.AS_GetRecords("clientes", 1, out recs, 0, "SELECT", ref parametros, ref owner);
                Assert.Equal(1, recs);
                Assert.Equal("Ana", Encoding.UTF8.GetString((byte[])paquete));
                // Params went in as {5} and is expected back as an empty string.
                Assert.Equal("", parametros);
                // Only providers holding at least one record are listed, and this session has
                // written only to clientes.
                Assert.Equal("clientes", kn.AS_GetProviderNames());
                Assert.Equal("a,1", kn.AS_DataRequest("clientes", new object[] { "a", 1 }));
                Assert.Equal("Luis", Encoding.UTF8.GetString((byte[])kn.AS_RowRequest("clientes", "Luis", 0, ref owner)));
                // No AS_Execute ran in this session, so no command is stored and the result is
                // null. The null returned by AS_ApplyUpdates, by contrast, is expected as
                // DBNull.Value.
                Assert.Null(kn.AS_GetParams("clientes", ref owner));
            }
        }

        [Fact]
        public void EscribirDatosDelProveedor()
        {
            using (KNmPrtpu kn = servidor.Cliente())
            {
                int errores, recs;
                object owner = null;
                Assert.Equal(DBNull.Value, kn.AS_ApplyUpdates("clientes", "Ana", 0, out errores, ref owner));
                Assert.Equal(0, errores);
                object parametros = 7;
                kn.AS_Execute("clientes", "DELETE", ref parametros, ref owner);
                // The command and its parameters are stored as command|params, so DELETE with 7
                // reads back as DELETE|7.
                Assert.Equal("DELETE|7", kn.AS_GetParams("clientes", ref owner));
                object paquete = kn.AS_GetRecords("clientes", -1, out recs, 0, "", ref parametros, ref owner);
                Assert.Equal("Ana", Encoding.UTF8.GetString((byte[])paquete));
            }
        }

        [Fact]
        public void Generic_DevuelveLoEnviado()
        {
            using (KNmPrtpu kn = servidor.Cliente())
            {
                object salida;
                Assert.Equal(2, kn.Generic(new object[] { "x", 3 }, out salida));
                Assert.Equal(new object[] { "x", 3 }, salida);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            using (KNmPrtpu kn = servidor.Cliente())
            {
                // Client and server share the machine clock, so a one-minute window on either side
                // is enough.
                Assert.InRange(kn.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            using (KNmPrtpu kn = servidor.Cliente())
            {
                // Passes if no fault comes back; ServidorKNmPrtpu only keeps the code and writes
                // it to its console.
                kn.ActualizarSalidas("NM001");
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UnPathPorPrograma()
        {
            using (KNmPrtpu kn = servidor.Cliente())
            {
                object salida;
                kn.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "A", "ana", out salida);
                // Each program code gives one path of the form user type/user code/program?params,
                // in the order given.
                Assert.Equal(new object[] { "A/ana/NM001?p=1", "A/ana/NM002?p=1" }, salida);
            }
        }

        [Fact]
        public void GenerarRMT_DevuelveElResultadoDelServidor()
        {
            using (KNmPrtpu kn = servidor.Cliente())
            {
                Assert.Equal(3, kn.GenerarRMT(new object[] { "a", "b", "c" }));
            }
        }

        [Fact]
        public void AsignaEmpresa_QuedaEnLaSesion()
        {
            using (KNmPrtpu kn = servidor.Cliente())
            {
                object salida;
                string error;
                kn.AsignaEmpresa(new object[] { "EMP01" });
                kn.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error);
                // The company set by AsignaEmpresa stays in the session and comes back as the
                // second element of EjecutarSQL's output.
                Assert.Equal("EMP01", ((object[])salida)[1]);
            }
        }

        [Fact]
        public void EjecutarSQL_DevuelveCodigoSalidaYError()
        {
            using (KNmPrtpu kn = servidor.Cliente())
            {
                object salida;
                string error;
                Assert.Equal(0, kn.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
                Assert.Equal("SELECT 1", ((object[])salida)[0]);
                Assert.Equal(1, kn.EjecutarSQL(new object[] { "" }, out salida, out error));
                Assert.Equal("La sentencia SQL está vacía", error);
            }
        }

        [Fact]
        public void Fallas_SeVuelvenCOMException()
        {
            using (KNmPrtpu kn = servidor.Cliente(false))
            {
                object salida;
                // Without ProgramLogin every other call faults, and the fault's text must reach
                // the COMException message unchanged.
                Assert.Equal("La sesión no ha iniciado: ejecute ProgramLogin primero",
                    Assert.Throws<COMException>(() => kn.Generic(new object[0], out salida)).Message);
            }
            using (KNmPrtpu kn = servidor.Cliente())
            {
                object parametros = null, owner = null;
                Assert.Equal("El comando está vacío",
                    Assert.Throws<COMException>(() => kn.AS_Execute("clientes", "", ref parametros, ref owner)).Message);
                // This failure is on the client side: a string cannot be taken as an array, and
                // the message starts with the exception's type name followed by two spaces.
                Assert.StartsWith("System.InvalidCastException  ",
                    Assert.Throws<COMException>(() => kn.GenerarRMT("x")).Message);
            }
        }

        [Fact]
        public void ConversionesDeDBNullYNull()
        {
            using (KNmPrtpu kn = servidor.Cliente())
            {
                int recs;
                object salida, owner = null, parametros = DBNull.Value;
                kn.AS_GetRecords("clientes", -1, out recs, 0, null, ref parametros, ref owner);
                Assert.Equal("", parametros);
                // DBNull.Value where an array is expected is expected to arrive as a single empty
                // string. Generic echoes what it receives, so its count is 1 and its output {""},
                // and AS_DataRequest joins that one empty value into an empty string.
                Assert.Equal("", kn.AS_DataRequest("clientes", DBNull.Value));
                Assert.Equal(1, kn.Generic(DBNull.Value, out salida));
                Assert.Equal(new object[] { "" }, salida);
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmPrtpu kn = servidor.Cliente();
            kn.Dispose();
            // Once disposed, the channel is closed and any further call is expected to fail as a
            // COMException.
            Assert.Throws<COMException>(() => kn.BuscarFechaServidor());
        }
    }
}
