// Stand-in for the application server, which can't be had: answers each operation of IKNmPrtpuWCF
// from the request and the session's own state, with no database behind it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmPrtpuBD.ServiceReference;

namespace KNmPrtpuServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmPrtpu : IKNmPrtpuWCF
    {
        private bool logueado;
        private object empresa;
        private string codigoPrograma;
        private readonly Dictionary<string, List<string>> registros = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, string> comandos = new Dictionary<string, string>();

        private void ValidarSesion()
        {
            if (!logueado)
                throw new FaultException("La sesión no ha iniciado: ejecute ProgramLogin primero");
        }

        private static string Texto(object valor)
        {
            if (valor is byte[])
                return Encoding.UTF8.GetString((byte[])valor);
            return Convert.ToString(valor, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A data packet: the records' texts, one a line, in UTF-8.
        /// </summary>
        private static byte[] Paquete(IEnumerable<string> filas)
        {
            return Encoding.UTF8.GetBytes(String.Join("\n", filas));
        }

        private List<string> Registros(string proveedor)
        {
            List<string> lista;
            if (!registros.TryGetValue(proveedor, out lista))
                registros[proveedor] = lista = new List<string>();
            return lista;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Credenciales cred = OperationContext.Current.Host.Extensions.Find<Credenciales>();
            logueado = pDataIN.Length > 1 && cred.Usuario.Equals(pDataIN[0]) && cred.Clave.Equals(pDataIN[1]);
            if (!logueado)
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            pDataOUT = new object[] { cred.Usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            Registros(ProviderName).Add(Texto(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            List<string> filas = Registros(ProviderName);
            filas = Count == -1 ? filas : filas.Take(Count).ToList();
            RecsOut = filas.Count;
            return Paquete(filas);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return String.Join(",", Data.Select(Texto));
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            return String.Join(",", registros.Where(r => r.Value.Count > 0).Select(r => r.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            string comando;
            comandos.TryGetValue(ProviderName, out comando);
            return comando;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            string fila = Texto(Row);
            return Paquete(Registros(ProviderName).Where(r => r == fila));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            if (String.IsNullOrEmpty(CommandText))
                throw new FaultException("El comando está vacío");
            comandos[ProviderName] = CommandText + "|" + Texto(Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            codigoPrograma = pStCodProg;
            Console.WriteLine("Salidas actualizadas del programa {0}", codigoPrograma);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(p => (object)String.Format("{0}/{1}/{2}?{3}", pStTipUsua, pStCodUsua, Texto(p), pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            string sentencia = Texto(pDataIN[0]);
            if (String.IsNullOrEmpty(sentencia))
            {
                pDataOUT = new object[0];
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = new object[] { sentencia, empresa };
            pStError = "";
            return 0;
        }
    }
}
