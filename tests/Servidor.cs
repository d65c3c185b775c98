using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmPrtpuBD;
using Xunit;

// Mono's System.Configuration is not thread-safe: two hosts or channels built at once can fail
// while reading the configuration, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmPrtpuBD.Tests
{
    /// <summary>
    /// The stand-in server on a free port of localhost.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly string Direccion;
        public ServiceHost Host;

        public Servidor()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Direccion = "localhost:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Abrir("ana", "clave");
        }

        public void Abrir(string usuario, string clave)
        {
            Host = KNmPrtpuServer.Program.Abrir(Direccion, "KNmPrtpuWCF", usuario, clave);
        }

        public KNmPrtpu Cliente(bool login = true)
        {
            KNmPrtpu kn = new KNmPrtpu();
            kn.Set_Appserver(Direccion, "KNmPrtpuWCF");
            object salida;
            string error;
            if (login)
                Assert.Equal(0, kn.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            return kn;
        }

        public void Dispose()
        {
            Host.Close();
        }
    }
}
