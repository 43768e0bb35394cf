/*
 * Declares the COM-visible contract that KNmMgemb exposes to COM clients under a fixed interface
 * GUID. Its members match service operations of the same names, with arrays typed as object so COM
 * variants can be passed through.
 */
using Midas;
using System;
using System.Runtime.InteropServices;

namespace KNmMgembBD
{
    [ComVisible(true)]
    [Guid("5CC2FEC6-E5D5-4CEF-A3C9-DC1E3882EBA5")]
    public interface IAppServerComContract 
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(System.Object p_data_in, out Object p_data_out, out  string p_txtError);
        
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);


    }
}
