/*
 * Exposes a session-based WCF service to COM callers. Each public method forwards its call to the
 * channel held in com and turns most failures into a COMException. Set_Appserver builds that
 * channel from two stored values, and ProgramLogin stores its own input. When a call hits a
 * CommunicationException, several AS_ methods rebuild the channel, replay that login through
 * InicializaServer and call once more. Several methods also reshape COM variant data before
 * sending it: DBNull becomes a one-element array holding an empty string, and other values are
 * cast to object[].
 */
using Microsoft.Win32;
using Microsoft.CSharp;
using KactusDiscovery;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmMgembBD.ServiceReference;

namespace KNmMgembBD
{
    [ComVisible(true)]
    [Guid("D64E5434-058D-46E7-AD7C-E401166985FB")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmMgembBD.KNmMgemb")]
    public class KNmMgemb : IAppServerComContract, IAppServer, IDisposable
    {

        /// <summary>
        /// The service channel. Set_Appserver replaces it and every forwarding call uses it, so it
        /// stays null until Set_Appserver has run.
        /// </summary>
        private IKNmMgembWCF com;

        /// <summary>
        /// Last input passed to ProgramLogin, kept so InicializaServer can repeat the login on a
        /// fresh channel. g_data_out and g_Txterror only receive the outputs of that replayed
        /// login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call, reused by InicializaServer to build
        /// the replacement channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Text appended after the exception type name in the COMExceptions raised for timeouts,
        /// and in some methods for communication failures. It tells the user the inactivity time
        /// was exceeded and asks them to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmMgemb()
        {

        }

        /// <summary>
        /// Rebuilds the session after a communication failure: it creates a new channel from the
        /// stored endpoint values, then repeats the last login, because the contract requires a
        /// session and a new channel starts without one. Only a login result of 1 raises a
        /// COMException here. When ProgramLogin itself catches a communication or timeout failure
        /// it returns 0, and the caller goes on to retry its call.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_valueA, g_valueB);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);

        }

        

        /// <summary>
        /// Must be called before any other member; the values are stored for reconnects, and the
        /// channel it replaces is aborted.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            IKNmMgembWCF anterior = com;
            // com is switched to the new channel first, and the previous one is then aborted
            // rather than closed, dropping its session without waiting on the service.
            com = new ServiceWrapper<IKNmMgembWCF>(valueA, valueB).Channel;
            if (anterior != null)
                ((IClientChannel)anterior).Abort();

        }


        /// <summary>
        /// Sends a delta to the service. A CommunicationException leads to one reconnect and one
        /// resend, while a timeout does not.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object pVarRet;
                pVarRet = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out  ErrorCount, ref   OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant (VT_NULL) rather than an empty one (VT_EMPTY).
                if (pVarRet == null)
                    return DBNull.Value;
                else
                    return pVarRet;
            }
            catch (FaultException af)
            {
                // FaultException derives from CommunicationException, so its catch must stay
                // first. Otherwise a fault sent by the service would trigger a reconnect and
                // resend instead of reaching the caller with the service's message.
                throw new COMException(af.Message);
            }
            catch (CommunicationException)
            {
                // An exception thrown by the reconnect or the second call is not caught by the
                // sibling handlers, so it leaves the method unwrapped.
                this.InicializaServer();
                object pVarRet;
                pVarRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out  ErrorCount, ref   OwnerData);
                if (pVarRet == null)
                    return DBNull.Value;
                else
                    return pVarRet;
            }
            catch (TimeoutException ae)
            {   
                // A timed-out delta may already be applied on the server, so it is not sent again.
                throw new COMException(ae.GetType().FullName + this.Message);
            }
            catch (Exception ae)
            {
                // Other exceptions keep their type name, joined to their message with no separator
                // between them.
                throw new COMException(ae.GetType().FullName + ae.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before the call: a null CommandText becomes an empty
        /// string, and Params always reaches the service as an object[]. Unlike AS_ApplyUpdates,
        /// both communication failures and timeouts lead to one reconnect and one repeated request.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            if (CommandText == null) CommandText = "";
            // Because DBNull first becomes an empty string, it ends up as [""] below. A single
            // value such as 5 becomes [5], and an existing object[] of two items is sent as is.
            if (Params is System.DBNull) Params = "";

            object[] arrPar;
            if (Params is Object[])
                arrPar = (Object[])Params;
            else
            {
                arrPar = new object[1];
                arrPar[0] = Params;
            }

            try
            {
                object newParams;
                newParams = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  arrPar, ref  OwnerData);
                // On success the caller's Params is reset to an empty string. Any changes the
                // service makes to the array through its ref parameter are not handed back.
                Params = "";
                return newParams;


            }
            catch (FaultException af)
            {


                throw new COMException(af.Message);//si FaultException arrojar el message que envio desde el SVC


            }
            catch (CommunicationException)
            {
                this.InicializaServer();

                object newParams;
                newParams = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  arrPar, ref  OwnerData);
                Params = "";
                return newParams;

            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object newParams;
                newParams = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  arrPar, ref  OwnerData);
                Params = "";
                return newParams;

            }
            catch (Exception ae)
            {

                throw new COMException(ae.GetType().FullName + ae.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arritem;

            // Data other than DBNull is cast to object[] before the try block, so a non-array
            // value fails with InvalidCastException rather than a COMException. DBNull is sent as
            // [""].
            if (!(Data is System.DBNull))
                arritem = (Object[])Data;
            else
            {
                arritem = new object[1];
                arritem[0] = "";
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, arritem);
            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException) //Servicio caido de SVC no se pudo predecir
            {
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, arritem);

            }
            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + this.Message);

            }
            catch (Exception ae)
            {

                throw new COMException(ae.GetType().FullName + ae.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_GetParams and AS_RowRequest: a service fault passes its
        /// message through, a communication failure gets one reconnect and retry, and a timeout
        /// yields the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();

            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();

            }
            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + this.Message);

            }
            catch (Exception ae)
            {
                throw new COMException(ae.GetType().FullName + ae.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref  OwnerData);//si FaultException arrojar el message que envio desde el SVC
            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref  OwnerData);

            }
            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + this.Message);

            }
            catch (Exception ae)
            {
                throw new COMException(ae.GetType().FullName + ae.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);

            }
            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + this.Message);

            }
            catch (Exception ae)
            {
                throw new COMException(ae.GetType().FullName + ae.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a communication failure here is not retried; only its
        /// message is passed on.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException ae)
            {
                throw new COMException(ae.Message);

            }
            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + this.Message);

            }
            catch (Exception ae)
            {

                throw new COMException(ae.GetType().FullName + ae.Message);
            }
        }
        /// <summary>
        /// Stores the login input before sending it, so later reconnects can repeat it. A non-null
        /// value that is not an object[] fails the cast and surfaces as a COMException carrying
        /// only the message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                object[] pDataOUT;
                int ret = this.com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return ret;

            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException ae)
            {
                // Communication failures and timeouts do not throw. They return 0, set p_data_out
                // to 0 and put the exception message in p_txtError.
                p_data_out = 0;
                p_txtError = ae.Message;
                return 0;

            }
            catch (TimeoutException ae)
            {

                p_data_out = 0;
                p_txtError = ae.Message;
                return 0;

            }
            catch (Exception ae)
            {
                throw new COMException(ae.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as [""], and any other value is cast to object[] outside the try.
        /// Communication failures are not retried; like timeouts, they are reported with the
        /// inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrdata;
            if (pDataIN is System.DBNull)
            {
                arrdata = new object[1];
                arrdata[0] = "";

            }
            else
            {
                arrdata = (Object[])pDataIN;
            }

            try
            {
                object[] objdataout;
                int ret = com.Generic(arrdata, out objdataout);
                pDataOUT = objdataout;
                return ret;

            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException ae)
            {
                throw new COMException(ae.GetType().FullName + this.Message);
            }

            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + this.Message);

            }
            catch (Exception ae)
            {
                throw new COMException(ae.GetType().FullName + ae.Message);
            }
        }



        /// <summary>
        /// This method and the ones below forward the call once without reconnecting. Communication
        /// failures and timeouts become a COMException made of the type name, two spaces and the
        /// inactivity message; other errors use their own message in the same layout.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();

            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);
            }

            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);

            }
            catch (Exception ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + ae.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);
            }

            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);

            }
            catch (Exception ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + ae.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so an argument that is not an object[] becomes a
                // COMException naming InvalidCastException; GenerarRMT, AsignaEmpresa and
                // EjecutarSQL behave the same way.
                object[] arrpro = (object[])pArrPrograma;
                object[] objdataout;
                 com.BuscarPathProgramaArreglo(arrpro, pStParams, pStTipUsua, pStCodUsua, out objdataout);
                 pDataOUT = objdataout;

            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);
            }

            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);

            }
            catch (Exception ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + ae.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrdata = (Object[])pDataIN;
                return com.GenerarRMT(arrdata);

            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);
            }

            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);

            }
            catch (Exception ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + ae.Message);
            }

        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrdata = (Object[])pDataIN;
                com.AsignaEmpresa(arrdata);

            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);
            }

            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);

            }
            catch (Exception ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + ae.Message);
            }

        }

        /// <summary>
        /// Returns the service's result code and passes its output array and error text straight
        /// through.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrdata = (Object[])pDataIN;
                object[] objdataout;
                int ret = com.EjecutarSQL(arrdata, out objdataout, out pStError);
                pDataOUT = objdataout;
                return ret;

            }
            catch (FaultException af)
            {
                throw new COMException(af.Message);
            }
            catch (CommunicationException ae)
            {
                // A statement that reached the server before the connection dropped or the call
                // timed out may have run, so it is not run again.
                throw new COMException(ae.GetType().FullName + "  " + this.Message);
            }

            catch (TimeoutException ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + this.Message);

            }
            catch (Exception ae)
            {
                throw new COMException(ae.GetType().FullName + "  " + ae.Message);
            }

        }





        private void OnChannelFaulted(object sender, EventArgs e)
        {
            return;
        }

        /// <summary>
        /// A faulted channel cannot be closed normally, so it is aborted; otherwise it is closed in
        /// an orderly way, and aborted when that close fails.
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
                    try
                    {
                        ((IClientChannel)com).Close();
                    }
                    catch (Exception)
                    {
                        ((IClientChannel)com).Abort();
                        // The close failure is rethrown after the abort, so Dispose can throw even
                        // though the channel has already been released.
                        throw;
                    }
                }

            }
        }

    }
}
