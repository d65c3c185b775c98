/*
 * Each test builds its own Servidor rather than sharing a fixture, because Reiniciar closes the
 * host and opens a new one on the same address. That drops the session the already logged-in
 * KNmPrtpu holds. The tests pin down which calls throw the expiry message after a restart, which
 * go through on a fresh session, and how a login rejected on reopening shows up.
 */
using System;
using System.Runtime.InteropServices;
using KNmPrtpuBD;
using Xunit;

namespace KNmPrtpuBD.Tests
{
    /// <summary>
    /// The server goes away and comes back on the same address; each call right after a restart is
    /// the first one on the dropped session, which on this runtime fails with a timeout.
    /// </summary>
    public class ReconexionTests
    {
        private const string Expirado = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The new host starts with no logged-in session and no records. Passing another password
        /// makes the client's next login with clave fail.
        /// </summary>
        private static void Reiniciar(Servidor servidor, string clave = "clave")
        {
            servidor.Host.Close();
            servidor.Abrir("ana", clave);
        }

        [Fact]
        public void Reconectar_RepiteElLoginYLaLlamada()
        {
            using (Servidor servidor = new Servidor())
            using (KNmPrtpu kn = servidor.Cliente())
            {
                object salida, owner = null, parametros = DBNull.Value;
                string error;
                int recs, errores;
                Reiniciar(servidor);
                Assert.EndsWith(Expirado, Assert.Throws<COMException>(() => kn.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error)).Message);
                // Right after the failed call, the same call succeeds with code 0, so by then the
                // client holds a new logged-in session.
                Assert.Equal(0, kn.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
                Reiniciar(servidor);
                Assert.EndsWith(Expirado, Assert.Throws<COMException>(() => kn.AS_ApplyUpdates("clientes", "Ana", 0, out errores, ref owner)).Message);
                Reiniciar(servidor);
                kn.AS_GetRecords("clientes", -1, out recs, 0, null, ref parametros, ref owner);
                // AS_GetRecords does not throw after a restart and finds 0 records, since the
                // reopened host kept nothing from before.
                Assert.Equal(0, recs);
                Reiniciar(servidor);
                Assert.EndsWith(Expirado, Assert.Throws<COMException>(() => kn.AS_GetProviderNames()).Message);
            }
        }

        [Fact]
        public void SinReconexion_LoginYExecuteDevuelvenElFallo()
        {
            using (Servidor servidor = new Servidor())
            using (KNmPrtpu kn = servidor.Cliente())
            {
                object salida, owner = null, parametros = null;
                string error;
                Reiniciar(servidor);
                // Here the failure shows in the outputs: the return code is 0, but salida is the
                // number 0 instead of an array and error is not empty.
                Assert.Equal(0, kn.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
                Assert.Equal(0, salida);
                Assert.NotEmpty(error);
                Assert.Throws<COMException>(() => kn.AS_Execute("clientes", "DELETE", ref parametros, ref owner));
            }
        }

        [Fact]
        public void Reconectar_ConLoginRechazado()
        {
            using (Servidor servidor = new Servidor())
            using (KNmPrtpu kn = servidor.Cliente())
            {
                object salida;
                string error;
                Reiniciar(servidor, "otra");
                // The retried login uses clave against a host expecting otra, so the COMException
                // carries the login error instead of the expiry text.
                Assert.Equal("Usuario o clave no válidos",
                    Assert.Throws<COMException>(() => kn.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error)).Message);
            }
        }
    }
}
