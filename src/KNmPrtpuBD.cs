/*
 * Exposes a remote application server to COM clients by forwarding each call to a sessionful WCF
 * channel and turning service failures into COMException. Set_Appserver has to run first: it
 * stores the server and service names and builds the channel that every other method calls
 * through. ProgramLogin keeps its input so that InicializaServer can later rebuild the channel and
 * log in again with the same data. Several methods call InicializaServer after a
 * CommunicationException and then retry once; the others only wrap the error. Dispose closes the
 * channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using Midas;
using System.ServiceModel;
using KNmPrtpuBD.ServiceReference;

namespace KNmPrtpuBD
{
    /// <summary>
    /// COM clients reach these members through this fixed GUID. Parameters typed object arrive as
    /// COM variants, and the class casts them to object[] before sending them to the service.
    /// </summary>
    [Guid("1F98CA5C-10C7-4427-A2EF-C003EC5777D9")]
    [ComVisible(true)]
    public interface IKNmPrtpu
    {
        void Set_Appserver(string server, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }


    /// <summary>
    /// The AutoDual class interface also exposes the IAppServer members to late-bound callers. All
    /// state lives in the fields below, so each instance holds one session.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("FA714E92-0D45-4D59-9163-C4F973C5D58C")]
    [ProgId("KNmPrtpuBD.KNmPrtpu")]
    public class KNmPrtpu : IKNmPrtpu, IAppServer, IDisposable
    {
        /// <summary>
        /// A sessionful channel (the contract requires a session), replaced on every Set_Appserver
        /// call; the channel that was replaced is aborted.
        /// </summary>
        private IKNmPrtpuWCF com;
        /// <summary>
        /// Login data from the last ProgramLogin call; InicializaServer sends it again unchanged to
        /// re-establish the session.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two fields receive the outputs of the re-login in InicializaServer; g_Txterror
        /// becomes the text of the exception thrown when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        string g_server;
        string g_service;
        /// <summary>
        /// User-facing text appended to the exception type name when a call fails through timeout
        /// or loss of communication.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmPrtpu()
        {
        }
        /// <summary>
        /// Rebuilds the channel with the stored server and service names, then repeats the stored
        /// login. It is used both before a retry and after a timeout that is not retried.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_service);
            int retval = this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            // Only a return of 1 counts as failure here. ProgramLogin returns 0 on its own
            // communication or timeout failure, so those pass through without an exception.
            if (retval == 1)
                throw new COMException(g_Txterror);
        }
        #region IAppServer Members
        /// <summary>
        /// Connection failures get exactly one retry after reconnecting; a failure in the retry
        /// propagates raw, not wrapped in a COMException. A timeout reconnects without a retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must stay first;
            // otherwise a fault sent by the server would trigger a reconnect and a retry instead
            // of being reported.
            try
            {
                object resfinal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced with DBNull.Value, so the COM caller receives a null
                // variant instead of an empty one.
                if (resfinal == null)
                    return DBNull.Value;
                return resfinal;
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object resfinal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resfinal == null)
                    return DBNull.Value;
                return resfinal;
            }
            catch (System.TimeoutException ex2)
            {
                // The server may already have applied the delta, so it is not sent again: the
                // session is rebuilt and the caller is told.
                InicializaServer();
                // The type name and the message are joined with no separator, e.g.
                // "System.TimeoutException" followed directly by the Message text.
                throw new COMException(String.Format("{0}{1}", ex2.GetType().FullName, Message));
            }
            catch (Exception ex) //Atrapa todas las excepciones
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, ex.Message));
                throw myex;
            }
        }

        /// <summary>
        /// Normalises the COM arguments before sending them. A null CommandText becomes "", and
        /// Params is always sent as an object[], because the contract declares it that way.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes "" first, so it is then wrapped as the one-element array {""}.
            if (Params is DBNull)
                Params = "";
            object[] parameteros;
            // An object[] is passed as it is; any other value is wrapped, e.g. Params = 5 is sent
            // as {5}.
            if (Params is object[] && !(Params is DBNull))
                parameteros = (object[])Params;
            else
            {
                parameteros = new object[1];
                parameteros[0] = Params;
            }

            try
            {
                object resfinal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameteros, ref OwnerData);
                // The caller's Params is reset to "" after every successful call; values the
                // service writes back into parameteros are not copied to it.
                Params = "";
                return resfinal;
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object resfinal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameteros, ref OwnerData);
                Params = "";
                return resfinal;
            }
            catch (System.TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and retries the read. A second
                // failure propagates without being wrapped.
                InicializaServer();
                object resfinal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameteros, ref OwnerData);
                Params = "";
                return resfinal;
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, ex.Message));
                throw myex;
            }
        }

        /// <summary>
        /// Data must be an object[] or DBNull; DBNull is sent as {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parameteros;
            // The cast sits before the try, so a non-array Data raises InvalidCastException
            // unwrapped. A null Data passes the check and is sent as null.
            if (!(Data is DBNull))
                parameteros = (object[])Data;
            else
            {
                parameteros = new object[1];
                parameteros[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parameteros);
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parameteros);
            }
            catch (System.TimeoutException ex2)
            {
                // Timeouts are reported without reconnecting, so the next call still uses the
                // current channel.
                throw new COMException(String.Format("{0}{1}", ex2.GetType().FullName, Message));
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, ex.Message));
                throw myex;
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_GetParams and AS_RowRequest: faults are wrapped, a
        /// communication failure triggers one reconnect and retry, and a timeout or any other error
        /// is wrapped with its type name.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex2)
            {
                throw new COMException(String.Format("{0}{1}", ex2.GetType().FullName, Message));
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, ex.Message));
                throw myex;
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex2)
            {
                throw new COMException(String.Format("{0}{1}", ex2.GetType().FullName, Message));
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, ex.Message));
                throw myex;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex2)
            {
                throw new COMException(String.Format("{0}{1}", ex2.GetType().FullName, Message));
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, ex.Message));
                throw myex;
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException ex1)
            {
                // A communication failure is not retried here; only its message is passed on,
                // without the type name.
                COMException ex = new COMException(ex1.Message);
                throw ex;
            }
            catch (System.TimeoutException ex2)
            {
                throw new COMException(String.Format("{0}{1}", ex2.GetType().FullName, Message));
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, ex.Message));
                throw myex;
            }
        }
        #endregion
        #region Instancia Com

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        #endregion

        /// <summary>
        /// Stores the names first so that InicializaServer can rebuild the same connection later. A
        /// new channel has no login of its own, which is why InicializaServer follows this call
        /// with ProgramLogin.
        /// </summary>
        public void Set_Appserver(string server, string service)
        {
            g_server = server;
            g_service = service;
            if (com != null)
                ((IClientChannel)com).Abort();
            // Any later call runs on this new channel; the previous one was aborted above, so
            // nothing else may still hold it.
            com = new ServiceWrapper<IKNmPrtpuWCF>(server, service).Channel;
        }

        #region KNmPrtpuBD

        /// <summary>
        /// Returns the service's result code and forwards its output array and error text.
        /// Communication and timeout failures are reported through the return value instead of an
        /// exception.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The data is stored before the call, so even a failed login is the one
                // InicializaServer repeats.
                g_data_in = p_data_in;
                object[] valor = (object[])p_data_in;
                object[] ret;
                int res = com.ProgramLogin(valor, out ret, out p_txtError);
                p_data_out = ret;
                return res;

            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException ex1)
            {
                // On failure the output is the boxed integer 0, not an array, and the return value
                // is 0.
                p_data_out = 0;
                p_txtError = ex1.Message;
                return 0;
            }
            catch (System.TimeoutException ex2)
            {
                p_data_out = 0;
                p_txtError = ex2.Message;
                return 0;
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;

            }
        }

        /// <summary>
        /// A DBNull input is sent as {""}. Any other input is cast before the try, so a non-array
        /// raises InvalidCastException unwrapped.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] valor;
            if (pDataIN is DBNull)
            {
                valor = new object[1];
                valor[0] = "";
            }
            else
                valor = (object[])pDataIN;
            try
            {
                object[] ret;
                int res = com.Generic(valor, out ret);
                pDataOUT = ret;
                return res;
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException ex1)
            {
                // No reconnect is attempted; the caller gets the type name followed by Message.
                COMException myex = new COMException(String.Format("{0}{1}", ex1.GetType().FullName, Message));
                throw myex;
            }
            catch (System.TimeoutException ex2)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex2.GetType().FullName, Message));
                throw myex;
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, ex.Message));
                throw myex;
            }
        }
        #region "Funciones de Servidor"
        /// <summary>
        /// The methods in this region do not reconnect. Each failure except a server fault becomes
        /// a COMException whose text has two spaces between the type name and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException ex1)
            {
                // e.g. "System.ServiceModel.CommunicationException" followed by two spaces and
                // Message.
                COMException myex = new COMException(String.Format("{0}{1}", ex1.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (System.TimeoutException ex2)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex2.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, "  " + ex.Message));
                throw myex;
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException ex1)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex1.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (System.TimeoutException ex2)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex2.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, "  " + ex.Message));
                throw myex;
            }
        }
        /// <summary>
        /// The program array is cast inside the try, so a non-array argument is reported as a
        /// wrapped InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] valor = (object[])pArrPrograma;
                object[] ret;
                com.BuscarPathProgramaArreglo(valor, pStParams, pStTipUsua, pStCodUsua, out ret);
                pDataOUT = ret;
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException ex1)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex1.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (System.TimeoutException ex2)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex2.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, "  " + ex.Message));
                throw myex;
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] valor = (object[])pDataIN;
                int res = com.GenerarRMT(valor);
                return res;
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException ex1)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex1.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (System.TimeoutException ex2)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex2.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, "  " + ex.Message));
                throw myex;
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] valor = (object[])pDataIN;
                com.AsignaEmpresa(valor);
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException ex1)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex1.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (System.TimeoutException ex2)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex2.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, "  " + ex.Message));
                throw myex;
            }
        }
        /// <summary>
        /// Runs a statement on the service and returns its code, output array and error text. A
        /// communication failure gets one reconnect and retry; a timeout only reconnects.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] valor = (object[])pDataIN;
                object[] ret;
                int res = com.EjecutarSQL(valor, out ret, out pStError);
                pDataOUT = ret;
                return res;
            }
            catch (FaultException ex)
            {
                COMException myex = new COMException(ex.Message);
                throw myex;
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Locals declared inside the try are not visible in a catch block, so the input is
                // cast again and the output variable is declared again for the retry.
                object[] valor = (object[])pDataIN;
                object[] ret;
                int res = com.EjecutarSQL(valor, out ret, out pStError);
                pDataOUT = ret;
                return res;
            }
            catch (System.TimeoutException ex2)
            {
                // The server may already have run the statement, so it is not sent again: the
                // session is rebuilt and the caller is told.
                InicializaServer();
                COMException myex = new COMException(String.Format("{0}{1}", ex2.GetType().FullName, "  " + Message));
                throw myex;
            }
            catch (Exception ex)
            {
                COMException myex = new COMException(String.Format("{0}{1}", ex.GetType().FullName, "  " + ex.Message));
                throw myex;
            }
        }
        #endregion
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The channel is left in the field, so calling any other method after Dispose uses a
        /// closed or aborted channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion
    }
}
