/*
 * Exposes a WCF application-server client to COM callers. KBpPevpr takes COM variants, reshapes
 * them into the object[] forms the IAppServerService contract expects, and forwards each call over
 * one shared channel held in com. Every failure is turned into a COMException. Set_Appserver must
 * run first, since it creates com and stores the host and port; ProgramLogin stores its input in
 * g_data_in. InicializaServer reuses those three stored values to rebuild the channel and log in
 * again, and several methods call it after a CommunicationException and then repeat their request
 * once.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KBpPevprBD.ServiceReference;

namespace KBpPevprBD
{
    /// <summary>
    /// COM clients bind to this interface by its GUID and member layout, so changing the GUID or
    /// reordering members breaks clients already registered against it.
    /// </summary>
    [ComVisible(true)]
    [Guid("488B86DD-A99A-4DFB-B16D-54F088035C38")]
    public interface IKBpPevpr
    {
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Returns 1 when the login fails and 0 when it succeeds, with the failure text in
        /// p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();

        void ActualizarSalidas(String pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }

    /// <summary>
    /// AutoDual builds a COM class interface from every public member, and the ProgId lets
    /// late-bound clients create the object by name. The AS_ methods below implement
    /// Midas.IAppServer by forwarding to the same channel as the IKBpPevpr methods.
    /// </summary>
    [ComVisible(true)]
    [Guid("7F2E6425-466E-40BC-BDAD-D14373E462CC")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KBpPevprBD.KBpPevpr")]
    public class KBpPevpr: IKBpPevpr,Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Leaves com null. Until Set_Appserver runs, each forwarded call fails with a
        /// NullReferenceException inside its try block, which the catch-all handler turns into a
        /// COMException.
        /// </summary>
        public KBpPevpr()
        {

        }

        /// <summary>
        /// Single session channel shared by every method. Set_Appserver replaces it, so a reconnect
        /// made inside one call also changes the channel that all later calls use.
        /// </summary>
        IAppServerService com;
        /// <summary>
        /// Fixed text appended after the exception type name when a connection or timeout failure
        /// is reported. In AS_ApplyUpdates it follows "System.TimeoutException" directly; in
        /// BuscarFechaServidor and the methods after it, two spaces separate them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input kept from the last ProgramLogin call so InicializaServer can send the same
        /// data again. It stays null if ProgramLogin was never called.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Outputs of the reconnect login. Only g_Txterror is read, as the text of the COMException
        /// thrown when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        private string g_host;
        private string g_port;

        /// <summary>
        /// Order matters here: Set_Appserver replaces com first, so the login goes over the new
        /// channel, which starts a fresh session under the contract's required session mode.
        /// ProgramLogin turns connection and timeout failures into a return of 1, so a failed
        /// reconnect surfaces here as a COMException carrying that failure's message rather than as
        /// a WCF exception.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        #region IAppServer Members
        /// <summary>
        /// A null result becomes DBNull.Value, which COM interop hands back as a Null variant
        /// rather than an Empty one. On a CommunicationException the method reconnects and sends
        /// the same delta once more. On a timeout it reconnects but still throws, so the delta is
        /// not resent.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,
            out int ErrorCount, ref object OwnerData)
        {
            object Result;
            try
            {
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (Result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return Result;
                }
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the CommunicationException one; the compiler rejects the reverse order.
                // Service faults pass on only their message and never trigger a reconnect.
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException Comexc)
            {
                // The reconnect and retry run inside the catch block. An exception from the second
                // call therefore reaches the COM caller as thrown, not through the handlers below.
                this.InicializaServer();
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (Result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return Result;
                }
            }
            catch (System.TimeoutException timeproblem)
            {
                // The timeout is reported only after the reconnect. If the reconnect itself fails,
                // its own COMException replaces this one.
                this.InicializaServer();
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments first. A null CommandText becomes "" and a DBNull Params
        /// becomes "". Any Params that is not already an object[] is wrapped in a one-element
        /// array, because the contract takes ref object[]. For example, Params = 7 is sent as {7},
        /// and Params = DBNull as {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
            string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] arrParams;
            if (Params is object[])
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            try
            {
                object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                    CommandText, ref arrParams, ref OwnerData);
                // The caller's Params is reset to "" rather than set from arrParams. Whatever the
                // server writes back into the array therefore does not reach the COM caller.
                Params = "";
                return Result;
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException Comexc)
            {
                this.InicializaServer();
                object Result1 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                    CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return Result1;
            }
            catch (System.TimeoutException timeproblem)
            {
                // Unlike the other methods, a timeout here is treated like a connection failure:
                // the method reconnects and repeats the read once.
                this.InicializaServer();
                object Result2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                    CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return Result2;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. DBNull is sent as {""}. The cast runs before the try
        /// block, so any other value leaves as an InvalidCastException, not a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            if (!(Data is System.DBNull))
            {
                arrData = (object[])Data;
            }
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException Comexc)
            {
                this.InicializaServer();
                // Repeats the request once over the rebuilt channel. A timeout, in contrast, is
                // only reported, with the fixed Message text.
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one reconnect and retry on a connection
        /// failure, and a timeout reported without a retry.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException Comexc)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference to the proxy, so any value the server returns in it
        /// comes back to the COM caller. The error handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException Comexc)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded untouched; the only reshaping happens through OwnerData, by reference.
        /// The error handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException Comexc)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// There is no reconnect here. A connection failure is reported with its own message, and
        /// the command is not repeated, even after a reconnect elsewhere.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException Comexc)
            {
                throw new System.Runtime.InteropServices.COMException(Comexc.Message);
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region IKBpPevpr Members
        /// <summary>
        /// g_data_in is saved before the cast and the call, so even input whose login fails is what
        /// InicializaServer resends later. p_data_in must be an object[] or null; any other value
        /// becomes a COMException through the catch-all handler.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;
                object[] arrData_in = (object[])p_data_in;
                object[] arrData_out;

                int result = com.ProgramLogin(arrData_in, out arrData_out, out p_txtError);
                p_data_out = arrData_out;
                return result;	//(return 1 = error) (return 0 = OK)
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException comexc)
            {
                // Connection failures and timeouts are returned, not thrown: p_data_out becomes
                // the boxed integer 0 instead of an array, and the method returns 1.
                // InicializaServer depends on this return value to raise its own COMException.
                p_data_out = 0;
                p_txtError = comexc.Message;
                return 1;
            }
            catch (System.TimeoutException timeproblem)
            {
                p_data_out = 0;
                p_txtError = timeproblem.Message;
                return 1;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }
        #endregion

        #region IKBpPevpr Members
        /// <summary>
        /// DBNull is sent as {""}. Any other value is cast to object[] before the try block, so a
        /// value of another type leaves as an InvalidCastException. Connection failures and
        /// timeouts are thrown at once with Message and no reconnect.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrDataIN;
            if (pDataIN is System.DBNull)
            {
                arrDataIN = new object[1];
                arrDataIN[0] = "";
            }
            else
            {
                arrDataIN = (object[])pDataIN;
            }
            try
            {
                object[] arrdata_out;
                int result = com.Generic(arrDataIN, out arrdata_out);
                pDataOUT = arrdata_out;
                return result;
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException comexc)
            {
                throw new System.Runtime.InteropServices.COMException(comexc.GetType().FullName + Message);
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }
        #endregion

        /// <summary>
        /// Returns the DateTime the server reports. Failures are rethrown as the exception type
        /// name, two spaces, and then Message or the original message, with no reconnect.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException comexc)
            {
                throw new System.Runtime.InteropServices.COMException(comexc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// This method has no return value. A failure of any kind arrives at the caller as a
        /// COMException, following the same format as BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException comexc)
            {
                throw new System.Runtime.InteropServices.COMException(comexc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try block, so a pArrPrograma that is not an array is
                // reported as a COMException whose text starts with System.InvalidCastException.
                object[] arrPrograma = (object[])pArrPrograma;
                object[] arrData_out;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrData_out);
                pDataOUT = arrData_out;
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException comexc)
            {
                throw new System.Runtime.InteropServices.COMException(comexc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's integer unchanged. pDataIN must be an object[] or null, or the
        /// catch-all handler reports the cast failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIN;
                return com.GenerarRMT(arrDataIN);
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException comexc)
            {
                throw new System.Runtime.InteropServices.COMException(comexc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The array is forwarded as-is. A failure reaches the caller only as a
                // COMException, since this method returns nothing.
                object[] arrIn = (object[])pDataIN;
                com.AsignaEmpresa(arrIn);
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException comexc)
            {
                throw new System.Runtime.InteropServices.COMException(comexc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeproblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pStError comes from the server on success. On a connection failure the method reconnects
        /// and runs the statement once more. On a timeout it reconnects but throws without
        /// repeating the statement.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                object[] pdata_in = (object[])pDataIN;
                object[] pdata_out;
                int result = com.EjecutarSQL(pdata_in, out pdata_out, out pStError);
                pDataOUT = pdata_out;
                return result;
            }
            catch (System.ServiceModel.FaultException SE)  //error of type Fault
            {
                throw new System.Runtime.InteropServices.COMException(SE.Message);
            }
            catch (System.ServiceModel.CommunicationException Comexc)
            {
                this.InicializaServer();
                // The input is cast again because pdata_in is scoped to the try block. It refers
                // to the same array the caller passed.
                object[] arr_pdata_in = (object[])pDataIN;
                object[] arr_pdata_out;
                int result = com.EjecutarSQL(arr_pdata_in, out arr_pdata_out, out pStError);
                pDataOUT = arr_pdata_out;
                return result;
            }
            catch (System.TimeoutException timeproblem)
            {
                this.InicializaServer();
                throw new System.Runtime.InteropServices.COMException(timeproblem.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Host and port are stored before the channel is built, so InicializaServer can rebuild it
        /// with the same values after a failure.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The old channel is aborted and the new one replaces com. Every later call, including
            // the retries, goes through it.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<KBpPevprBD.ServiceReference.IAppServerService>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead, as is one
        /// whose Close fails. The cast assumes com is the proxy created in Set_Appserver, which
        /// implements IClientChannel.
        /// </summary>
        public void Dispose()
        {
            // When Set_Appserver was never called, there is no channel and nothing is released.
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel)this.com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                try
                {
                    channel.Close();
                }
                catch (System.ServiceModel.CommunicationException)
                {
                    channel.Abort();
                }
                catch (System.TimeoutException)
                {
                    channel.Abort();
                }
            }
        }
    }
}
