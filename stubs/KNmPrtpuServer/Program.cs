// Stand-in for the application server, which can't be had: hosts IKNmPrtpuWCF on net.tcp until it
// is stopped. No database: see ServidorKNmPrtpu.
using System;
using System.ServiceModel;
using System.Threading;

namespace KNmPrtpuServer
{
    public class Program
    {
        /// <summary>
        /// Opens the stand-in at net.tcp://{server}/{service}, one instance per session, logging in
        /// only the given user and password.
        /// </summary>
        public static ServiceHost Abrir(string server, string service, string user, string password)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKNmPrtpu));
            host.AddServiceEndpoint(typeof(KNmPrtpuBD.ServiceReference.IKNmPrtpuWCF), new NetTcpBinding(SecurityMode.None),
                String.Format("net.tcp://{0}/{1}", server, service));
            host.Extensions.Add(new Credenciales(user, password));
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Uso: KNmPrtpuServer.exe servidor:puerto servicio usuario clave");
                Environment.Exit(2);
            }
            ServiceHost host = Abrir(args[0], args[1], args[2], args[3]);
            Console.WriteLine("Servidor escuchando en net.tcp://{0}/{1}", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// The user and password that a host accepts, kept with the host so that several hosts can run
    /// side by side.
    /// </summary>
    public class Credenciales : IExtension<ServiceHostBase>
    {
        public readonly string Usuario;
        public readonly string Clave;

        public Credenciales(string usuario, string clave)
        {
            Usuario = usuario;
            Clave = clave;
        }

        public void Attach(ServiceHostBase owner)
        {
        }

        public void Detach(ServiceHostBase owner)
        {
        }
    }
}
