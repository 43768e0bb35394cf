// Stand-in for the application server's service: it answers each call from its arguments and
// the session's state, with no database and no fixed answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KNmMgembBD.ServiceReference;

namespace KNmMgembServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmMgembWCF : IKNmMgembWCF
    {
        /// <summary>
        /// A provider's records are the data packets that callers sent, in order.
        /// </summary>
        private class Proveedor
        {
            public List<byte[]> Registros = new List<byte[]>();
            public object Params;
        }

        /// <summary>
        /// Kept in memory and shared by all sessions; every access holds its lock.
        /// </summary>
        private static readonly Dictionary<string, Proveedor> proveedores = new Dictionary<string, Proveedor>();

        private string usuario;
        private string empresa;
        private DateTime ultimaLlamada = DateTime.Now;

        /// <summary>
        /// A session idle longer than the host's Inactividad is ended by aborting its channel, as
        /// the real server does; every call but the login also needs a logged-in session.
        /// </summary>
        private void Verificar(bool pedirLogin)
        {
            OperationContext contexto = OperationContext.Current;
            if (DateTime.Now - ultimaLlamada > ((Servidor)contexto.Host).Inactividad)
            {
                contexto.Channel.Abort();
                throw new FaultException("Sesion terminada por inactividad");
            }
            ultimaLlamada = DateTime.Now;
            if (pedirLogin && usuario == null)
                throw new FaultException("La sesion no ha hecho ProgramLogin");
        }

        private static Proveedor Buscar(string ProviderName)
        {
            Proveedor proveedor;
            if (!proveedores.TryGetValue(ProviderName, out proveedor))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return proveedor;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Verificar(true);
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                    proveedores[ProviderName] = new Proveedor();
                proveedores[ProviderName].Registros.Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        /// <summary>
        /// The first Count records (all of them when Count is -1) joined into one data packet.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Verificar(true);
            lock (proveedores)
            {
                List<byte[]> registros = Buscar(ProviderName).Registros;
                List<byte[]> leidos = Count == -1 ? registros : registros.Take(Count).ToList();
                RecsOut = leidos.Count;
                return leidos.SelectMany(r => r).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Verificar(true);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Verificar(true);
            lock (proveedores)
                return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Verificar(true);
            lock (proveedores)
                return Buscar(ProviderName).Params;
        }

        /// <summary>
        /// Row is the record's number, counted from 1.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Verificar(true);
            lock (proveedores)
                return Buscar(ProviderName).Registros[Convert.ToInt32(Row) - 1];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Verificar(true);
            lock (proveedores)
                Buscar(ProviderName).Params = Params;
        }

        /// <summary>
        /// pDataIN holds the user and the password; an empty one returns 1 and names it.
        /// </summary>
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verificar(false);
            string usuarioIN = Convert.ToString(pDataIN[0]);
            string claveIN = Convert.ToString(pDataIN[1]);
            pDataOUT = new object[0];
            if (usuarioIN == "" || claveIN == "")
            {
                pStError = usuarioIN == "" ? "Usuario vacio" : "Clave vacia";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Verificar(true);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Verificar(true);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Verificar(true);
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Verificar(true);
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(empresa ?? "", Convert.ToString(p))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Verificar(true);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Verificar(true);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verificar(true);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
