/*
 * Exposes a remote WCF service to COM clients: AppServerProxy implements the COM-visible
 * IAppServerProxy and Midas.IAppServer and forwards each call to a channel of the
 * IAppServerService contract. Set_Appserver must run first to build that channel from a host and
 * port. ProgramLogin should follow, because the host, port and login input these calls record are
 * what InicializaServer replays to rebuild and re-authenticate the channel after a connection
 * failure. The methods unpack COM variants into the object arrays the contract expects and turn
 * most exceptions into COMException. Several of them reconnect and retry once on a
 * CommunicationException; the rest only report the failure.
 */
using System;
using System.Runtime.InteropServices;

using System.ServiceModel;
using System.ServiceModel.Channels;
using AppServerBridge.ServiceReference;

namespace AppServerBridge
{
    /// <summary>
    /// COM-visible contract for the non-provider operations. The fixed Guid is the identity COM
    /// clients register against, so changing it breaks existing registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("626BDD6E-6B97-43DE-B1D7-A2D26B892EB5")]
    public interface IAppServerProxy
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    
    }

    /// <summary>
    /// AutoDual publishes a class interface of all public members for both early- and late-bound
    /// COM clients. The Guid and ProgId are registration identities and must stay stable.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("EDC4D918-77B8-493A-908B-01E02AAFE306")]
    [ProgId("KGnGpiobBD.KGnGpiob")]
    public class AppServerProxy : IAppServerProxy, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. A call made before that throws NullReferenceException
        /// inside the try and reaches the caller as a COMException whose text starts with
        /// "System.NullReferenceException".
        /// </summary>
        private AppServerBridge.ServiceReference.IAppServerService com;
        /// <summary>
        /// Fixed user-facing text appended to the exception type name when a call times out or
        /// loses its connection.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input passed to ProgramLogin, kept so InicializaServer can log in again with
        /// the same data.
        /// </summary>
        Object g_data_in;
        Object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        string g_host;
        string g_port;
        
        /// <summary>
        /// COM activation needs a public parameterless constructor, so no connection is made here;
        /// the client must call Set_Appserver explicitly.
        /// </summary>
        public AppServerProxy()
        { 
        }
        /// <summary>
        /// Rebuilds the channel and logs in again using the stored host, port and login input, so
        /// it only works after Set_Appserver and ProgramLogin have run once. A result of 1 from
        /// ProgramLogin covers both a server-reported failure and the communication or timeout
        /// failures that ProgramLogin turns into 1. In that case the stored error text is thrown,
        /// which aborts the caller's retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out  g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
   
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Replaces whatever channel was held before; every later call, and Dispose, works on
            // this new channel only.
            com = new ValreviaDiscovery.ServiceWrapper<AppServerBridge.ServiceReference.IAppServerService>(host, port).Channel;
        }
     

        #region IAppServer Members

        /// <summary>
        /// The catch order matters: FaultException derives from CommunicationException, so it must
        /// be caught first to be reported as a plain service error rather than treated as a lost
        /// connection.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a Null variant
                // rather than Empty.
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {

                // Lost connection: reconnect, then retry once. If the retry fails, its exception
                // leaves this catch block unwrapped, because sibling catch clauses do not handle
                // exceptions thrown inside a catch.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                    return DBNull.Value;
                else
                    return result;

            }

            catch (System.TimeoutException e)
            {
                // After a timeout the channel is rebuilt for the next call, but this call is not
                // retried; the caller receives the inactivity message.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }

            catch (Exception e)
            {
                // The exception type's full name is joined directly to its message with no
                // separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalises COM inputs: a null CommandText becomes "" and a DBNull Params becomes "".
            // For example, Params = DBNull ends up as args = [""], Params = 5 as [5], and an
            // object[] is passed through unchanged.
            if (CommandText == null)
            { CommandText = ""; }

            if (Params is DBNull)
            { Params = ""; }

            object[] args;
            if (Params is object[] && !(Params is DBNull))
            {
                args = (object[]) Params;
            }
                
            else
            {
                args = new object[1];
                args[0] = Params;
            } 
            
            try
            {

                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref args, ref OwnerData);
                // Params is reset to "" after every successful call. The caller's ref variant
                // therefore comes back as an empty string, and whatever the service wrote back
                // into args is not returned.
                Params = "";
                return result;
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref args, ref OwnerData);
                Params = "";
                return result;
            }

            catch (System.TimeoutException e)
            {
                // Unlike the other provider calls, a timeout here reconnects and retries the read
                // once.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref args, ref OwnerData);
                Params = "";
                return result;
            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException( e.GetType().FullName + e.Message);
            }


        }

        /// <summary>
        /// The cast runs before the try. A Data value that is neither DBNull nor an array therefore
        /// throws InvalidCastException unwrapped, and null passes through as a null array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            //VARIANT
            object[] args;

            if (!(Data is DBNull))
            {
                args = (object[]) Data;
            }
                
            else
            {
                args = new object[1];
                args[0] = "";
            }

            try
            {

                return com.AS_DataRequest(ProviderName, args);
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {
                // Reconnect and retry once; a second failure propagates as the raw WCF exception.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, args);
            }

            catch (System.TimeoutException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);

            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException( e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: faults are rethrown, a lost connection triggers one
        /// reconnect-and-retry, and a timeout is reported without retrying.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }

            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException( e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a lost connection; OwnerData is passed by ref in both
        /// attempts.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);

            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as given, with no DBNull or array conversion.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {

                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }

            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);

            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// No reconnect here: a communication failure is reported only through its message, so the
        /// caller must retry after the channel has been rebuilt elsewhere.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);

            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region IAppServerProxy Auto

        /// <summary>
        /// Storing the input before the cast means a later InicializaServer replays this exact
        /// login data.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // A non-array input fails this cast and is rethrown by the last catch as a
                // COMException carrying only the message.
                object[] args = (object[])p_data_in;
                object[] args2;
                int result = com.ProgramLogin(args,  out args2,out p_txtError);
                p_data_out = args2;
                return result;
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {
                // Communication and timeout failures are returned as code 1 with the error text
                // instead of being thrown. InicializaServer relies on this to detect a failed
                // re-login; p_data_out is set to a boxed 0 here rather than an array.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }

            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
      
        }


        /// <summary>
        /// DBNull input becomes a single-element array [""]; any other value must be an object[].
        /// That cast runs before the try, so a bad input escapes as InvalidCastException.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] args;

            if (pDataIN is DBNull)
            {
                args = new object[1];
                args[0] = "";
            }


            else
            {
                args = (object[])pDataIN;
            }

            try
            {
                object[] args2;
                int result = com.Generic(args, out args2);
                pDataOUT = args2;
                return result;
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {

                // Generic never reconnects: both communication and timeout failures surface as the
                // inactivity message prefixed by the exception type name.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);


            }

            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);

            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. Every failure is reported as a COMException whose
        /// type name and text are separated by two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }

            catch (FaultException e)
            {

               throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);


            }

            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);

            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Fire-and-forget update with no reconnect; any failure becomes a COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);


            }

            catch (System.TimeoutException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);

            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Here the cast sits inside the try. A non-array pArrPrograma is therefore reported as
        /// "System.InvalidCastException", two spaces, then the cast message.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string  pStCodUsua, out Object pDataOUT)
        {
            object[] args;    

            try
            {
                args = (object[])pArrPrograma;           

                object[] args2;
                com.BuscarPathProgramaArreglo(args, pStParams, pStTipUsua, pStCodUsua, out args2);
                pDataOUT = args2;
                
            }

            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);


            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);

            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// The cast is inside the try, so invalid input is reported through the general catch as a
        /// COMException.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] args = (object[])pDataIN;
                return com.GenerarRMT(args);
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);


            }

            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same shape as GenerarRMT, with no result returned and no reconnect.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] args = (object[])pDataIN;
                com.AsignaEmpresa(args);
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);

            }


            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Declared outside the try so the reconnect path in the CommunicationException catch can
        /// reuse them.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT,out string pStError)
        {
            object[] args;
                object[] args2;
      
            try
            {
                args = (object[])pDataIN;
                int result = com.EjecutarSQL(args, out args2, out pStError);
                pDataOUT = args2;
                return result;
            }

            catch (FaultException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);

            }

            catch (System.ServiceModel.CommunicationException e) // si esta caido o sin conexion
            {
                // Lost connection: log in again and rerun the statement once. A second failure
                // escapes unwrapped from this catch.
                InicializaServer();               
                args = (object[])pDataIN;
                int result = com.EjecutarSQL(args, out args2, out pStError);
                pDataOUT = args2;
                return result;


            }

            catch (System.TimeoutException e)
            {
                // The channel is rebuilt, but the statement is not rerun after a timeout, so it is
                // never submitted twice on that path.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        // eventos de control
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Calling Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
        /// The cast to IClientChannel is how the channel's state is reached.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
