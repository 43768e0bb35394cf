/*
 * Runs KNmMgemb from the console against an application server. It points the object at the given
 * address and service, logs in, and appends each text as a UTF-8 packet to the provider "Ejemplo".
 * It then reads the provider back and prints the server's date. Missing arguments fall back to
 * defaults, and a COMException from any step is printed.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using KNmMgembBD;

namespace KNmMgembEjemplo
{
    /// <summary>
    /// A caller of KNmMgemb: logs in, applies two records to a provider, reads them back and asks
    /// the server's date. Arguments: address, service, user, password, then two texts to store.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            string direccion = args.Length > 0 ? args[0] : "localhost:8090";
            string servicio = args.Length > 1 ? args[1] : "KNmMgembWCF";
            string usuario = args.Length > 2 ? args[2] : "usuario";
            string clave = args.Length > 3 ? args[3] : "clave";
            // Both texts are taken only when six or more arguments are given; with exactly five,
            // the fifth is ignored and the default texts are used.
            string[] textos = args.Length > 5 ? new string[] { args[4], args[5] } : new string[] { "primero ", "segundo" };

            KNmMgemb k = new KNmMgemb();
            try
            {
                k.Set_Appserver(direccion, servicio);
                object datos;
                string error;
                int login = k.ProgramLogin(new object[] { usuario, clave }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);

                object owner = null;
                int errores;
                // Each text is sent as its own packet, and the read below decodes all packets as
                // one joined byte array, which is why the first default text ends in a space.
                foreach (string texto in textos)
                    k.AS_ApplyUpdates("Ejemplo", Encoding.UTF8.GetBytes(texto), -1, out errores, ref owner);

                object parametros = DBNull.Value;
                int leidos;
                // A Count of -1 asks for every record of the provider.
                byte[] registros = (byte[])k.AS_GetRecords("Ejemplo", -1, out leidos, 0, null, ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + leidos + " registros: " + Encoding.UTF8.GetString(registros));

                Console.WriteLine("BuscarFechaServidor: " + k.BuscarFechaServidor());
            }
            catch (COMException e)
            {
                Console.WriteLine("COMException: " + e.Message);
            }
            finally
            {
                // Disposing in finally closes the object's channel even when a call has failed.
                k.Dispose();
            }
        }
    }
}
