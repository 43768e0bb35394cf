// Stand-in for the application server: a console program that hosts the contract of
// src/ServiceReference on net.tcp; the real server and its database are not rebuilt here.
using System;
using System.ServiceModel;
using KNmMgembBD.ServiceReference;

namespace KNmMgembServer
{
    /// <summary>
    /// Hosts KNmMgembWCF at net.tcp://{direccion}/{servicio}, one service instance per session; a
    /// session idle longer than Inactividad is ended on its next call. A test may host a type derived
    /// from KNmMgembWCF instead.
    /// </summary>
    public class Servidor : ServiceHost
    {
        public TimeSpan Inactividad { get; private set; }

        public Servidor(string direccion, string servicio, int segundosInactividad, Type servicioTipo = null)
            : base(servicioTipo ?? typeof(KNmMgembWCF))
        {
            this.Inactividad = TimeSpan.FromSeconds(segundosInactividad);
            this.AddServiceEndpoint(typeof(IKNmMgembWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + direccion + "/" + servicio);
        }

        public static void Main(string[] args)
        {
            string direccion = args.Length > 0 ? args[0] : "localhost:8090";
            string servicio = args.Length > 1 ? args[1] : "KNmMgembWCF";
            int segundos = args.Length > 2 ? int.Parse(args[2]) : 1200;
            Servidor host = new Servidor(direccion, servicio, segundos);
            host.Open();
            Console.WriteLine("net.tcp://" + direccion + "/" + servicio + "  (Enter para terminar)");
            Console.ReadLine();
            host.Close();
        }
    }
}
