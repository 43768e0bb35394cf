using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmMgembBD;
using KNmMgembBD.ServiceReference;
using KNmMgembServer;
using Xunit;

namespace KNmMgembBD.Tests
{
    /// <summary>
    /// Each test goes through KNmMgemb as a caller does, against the stand-in server hosted in this
    /// process on a loopback port.
    /// </summary>
    public class KNmMgembTests : IDisposable
    {
        private const string Direccion = "localhost:18090";
        private const string Servicio = "KNmMgembWCF";
        private readonly Servidor servidor;

        public KNmMgembTests()
        {
            servidor = new Servidor(Direccion, Servicio, 1200);
            servidor.Open();
        }

        public void Dispose()
        {
            servidor.Close();
        }

        /// <summary>
        /// Takes the address so tests can log in to their own hosts, and fails the test at once if
        /// the login does not return 0.
        /// </summary>
        private static KNmMgemb Conectar(string direccion)
        {
            KNmMgemb k = new KNmMgemb();
            k.Set_Appserver(direccion, Servicio);
            object datos;
            string error;
            Assert.Equal(0, k.ProgramLogin(new object[] { "ana", "secreta" }, out datos, out error));
            return k;
        }

        [Fact]
        public void ProgramLogin_devuelve_el_usuario_o_el_error()
        {
            KNmMgemb k = new KNmMgemb();
            k.Set_Appserver(Direccion, Servicio);
            object datos;
            string error;

            Assert.Equal(0, k.ProgramLogin(new object[] { "ana", "secreta" }, out datos, out error));
            Assert.Equal("ana", ((object[])datos)[0]);

            Assert.Equal(1, k.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Clave vacia", error);

            // A lone string instead of an object array must come back as a COMException rather
            // than a result.
            Assert.Throws<COMException>(() => k.ProgramLogin("ana", out datos, out error));
            k.Dispose();
        }

        [Fact]
        public void Los_datos_de_un_proveedor_vuelven_por_las_llamadas_AS()
        {
            KNmMgemb k = Conectar(Direccion);
            object owner = null;
            int errores;
            Assert.Equal(DBNull.Value, k.AS_ApplyUpdates("Clientes", new byte[] { 1, 2 }, -1, out errores, ref owner));
            k.AS_ApplyUpdates("Clientes", new byte[] { 3 }, -1, out errores, ref owner);

            object parametros = DBNull.Value;
            int leidos;
            // Two packets were applied, {1,2} and {3}, so they come back joined as {1,2,3} with
            // RecsOut 2.
            Assert.Equal(new byte[] { 1, 2, 3 }, k.AS_GetRecords("Clientes", -1, out leidos, 0, null, ref parametros, ref owner));
            Assert.Equal(2, leidos);
            // The DBNull.Value passed in for Params comes back as an empty string.
            Assert.Equal("", parametros);

            Assert.Contains("Clientes", ((string)k.AS_GetProviderNames()).Split(','));
            // Rows are counted from 1, so row 2 is the second packet, {3}.
            Assert.Equal(new byte[] { 3 }, k.AS_RowRequest("Clientes", 2, 0, ref owner));

            object ejecutar = "fecha=2026-12-13";
            k.AS_Execute("Clientes", "UPDATE", ref ejecutar, ref owner);
            // AS_Execute stores its Params on the provider, and AS_GetParams returns that value.
            Assert.Equal("fecha=2026-12-13", k.AS_GetParams("Clientes", ref owner));

            Assert.Equal("", k.AS_DataRequest("Clientes", DBNull.Value));
            k.Dispose();
        }

        [Fact]
        public void Las_llamadas_propias_del_servidor_responden()
        {
            KNmMgemb k = Conectar(Direccion);
            object salida;
            // Generic echoes its input and returns the element count.
            Assert.Equal(2, k.Generic(new object[] { "a", 5 }, out salida));
            Assert.Equal(new object[] { "a", 5 }, salida);
            // With DBNull.Value, the echo shows it reached the server as one empty string.
            Assert.Equal(1, k.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);

            Assert.InRange(k.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            // The company is session state, so the path call must use the same logged-in object;
            // Path.Combine keeps the expected separator right on any platform.
            k.AsignaEmpresa(new object[] { "EMP01" });
            k.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out salida);
            Assert.Equal(new object[] { Path.Combine("EMP01", "NM001"), Path.Combine("EMP01", "NM002") }, salida);

            Assert.Equal(3, k.GenerarRMT(new object[] { 1, 2, 3 }));
            string error;
            Assert.Equal(1, k.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);
            Assert.Equal("", error);
            k.ActualizarSalidas("NM001");
            k.Dispose();
        }

        [Fact]
        public void Las_fallas_del_servidor_llegan_con_su_texto()
        {
            KNmMgemb k = new KNmMgemb();
            k.Set_Appserver(Direccion, Servicio);
            // Before any login, the server's fault text naming ProgramLogin must reach the
            // COMException message.
            COMException e = Assert.Throws<COMException>(() => k.BuscarFechaServidor());
            Assert.Contains("ProgramLogin", e.Message);

            object datos, parametros = DBNull.Value, owner = null;
            string error;
            int leidos;
            k.ProgramLogin(new object[] { "ana", "secreta" }, out datos, out error);
            // An unknown provider faults with its name in the text.
            e = Assert.Throws<COMException>(() => k.AS_GetRecords("NoExiste", -1, out leidos, 0, null, ref parametros, ref owner));
            Assert.Contains("NoExiste", e.Message);
            k.Dispose();
        }

        [Fact]
        public void Una_sesion_inactiva_se_retoma_o_se_avisa()
        {
            // A one-second idle limit, so the sleeps below exceed it.
            Servidor inactivo = new Servidor("localhost:18091", Servicio, 1);
            inactivo.Open();
            try
            {
                KNmMgemb k = Conectar("localhost:18091");
                object owner = null, parametros = DBNull.Value;
                int errores, leidos;
                k.AS_ApplyUpdates("Inactivo", new byte[] { 7 }, -1, out errores, ref owner);

                Thread.Sleep(2500);
                // After the first idle period, the call is expected to succeed and return the
                // record written before the pause.
                Assert.Equal(new byte[] { 7 }, k.AS_GetRecords("Inactivo", -1, out leidos, 0, null, ref parametros, ref owner));
                Assert.Equal(1, leidos);

                Thread.Sleep(2500);
                // After a second idle period, the call is expected to fail with the idle-timeout
                // text.
                COMException e = Assert.Throws<COMException>(() => k.AS_DataRequest("Inactivo", DBNull.Value));
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
                k.Dispose();
            }
            finally
            {
                inactivo.Close();
            }
        }

        /// <summary>
        /// The stand-in's service, but AS_ApplyUpdates and EjecutarSQL cut the session once they have
        /// run, so the caller gets no reply from a call the server has carried out.
        /// </summary>
        public class ServicioSinRespuesta : KNmMgembWCF, IKNmMgembWCF
        {
            /// <summary>
            /// Static and process-wide, so asserting 1 holds only while this is the only test that
            /// runs EjecutarSQL on this service.
            /// </summary>
            public static int SentenciasEjecutadas;

            /// <summary>
            /// Re-listing IKNmMgembWCF on the class maps the interface to these new members, so WCF
            /// dispatches to them instead of the base ones.
            /// </summary>
            public new object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                // The write is stored before the channel is aborted, so the caller sees a failure
                // for a call that took effect.
                base.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                OperationContext.Current.Channel.Abort();
                return null;
            }

            /// <summary>
            /// Counts and aborts first, then runs the base call, whose reply can no longer reach
            /// the caller.
            /// </summary>
            public new int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
                SentenciasEjecutadas++;
                OperationContext.Current.Channel.Abort();
                return base.EjecutarSQL(pDataIN, out pDataOUT, out pStError);
            }
        }

        [Fact]
        public void Una_escritura_sin_respuesta_no_se_repite()
        {
            Servidor sinRespuesta = new Servidor("localhost:18092", Servicio, 1200, typeof(ServicioSinRespuesta));
            sinRespuesta.Open();
            try
            {
                KNmMgemb k = Conectar("localhost:18092");
                object owner = null, parametros = DBNull.Value, salida;
                int errores, leidos;
                string error;
                Assert.Throws<COMException>(() => k.AS_ApplyUpdates("SinRespuesta", new byte[] { 9 }, -1, out errores, ref owner));
                // Reads through the main host, which sees the packet because both hosts share the
                // static providers.
                KNmMgemb lector = Conectar(Direccion);
                Assert.Equal(new byte[] { 9 }, lector.AS_GetRecords("SinRespuesta", -1, out leidos, 0, null, ref parametros, ref owner));
                lector.Dispose();

                // The aborted channel is reopened by setting the server again and logging in anew.
                k.Set_Appserver("localhost:18092", Servicio);
                k.ProgramLogin(new object[] { "ana", "secreta" }, out salida, out error);
                Assert.Throws<COMException>(() => k.EjecutarSQL(new object[] { "INSERT" }, out salida, out error));
                // Exactly one execution shows the failed call was not sent a second time.
                Assert.Equal(1, ServicioSinRespuesta.SentenciasEjecutadas);
                k.Dispose();
            }
            finally
            {
                sinRespuesta.Close();
            }
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            KNmMgemb k = Conectar(Direccion);
            k.Dispose();
            // Any call after Dispose is expected to fail with a COMException.
            Assert.Throws<COMException>(() => k.BuscarFechaServidor());
        }
    }
}
