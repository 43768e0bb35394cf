using System;
using KNmMgembBD;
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
            k.Dispose();
        }
    }
}
