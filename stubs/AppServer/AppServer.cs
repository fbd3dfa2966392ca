// Stand-in for the application server, another program that can't be had here. It serves
// IAppServerService over net.tcp with one session per client, so that KBpPevpr's code can run:
// it logs a session in, refuses every other call before that, and answers each call from its own
// input. It is not a rebuilt server.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KBpPevprBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One object per client session; it holds whether that session has logged in.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        private bool logueado;
        private readonly List<string> proveedores = new List<string>();

        /// <summary>
        /// Opens the service at net.tcp://127.0.0.1:puerto/ and returns its host.
        /// </summary>
        public static ServiceHost Iniciar(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + puerto + "/");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Iniciar(int.Parse(args[0]));
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://127.0.0.1:" + args[0] + "/ (Enter termina)");
            // Without a console to read from, it runs until it is ended.
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            host.Close();
        }

        /// <summary>
        /// Writes the value, with arrays in braces and null as "null".
        /// </summary>
        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo != null)
            {
                return "{" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "}";
            }
            return valor == null ? "null" : Convert.ToString(valor);
        }

        /// <summary>
        /// Prints the call, keeps its provider's name, refuses it when the session has not logged
        /// in, and returns the input as text.
        /// </summary>
        private string Recibir(string operacion, string proveedor, params object[] entrada)
        {
            string texto = Texto(entrada);
            Console.WriteLine(operacion + " " + proveedor + " " + texto);
            if (!logueado)
            {
                throw new FaultException("Sesión sin ingreso: llame a ProgramLogin antes de " + operacion);
            }
            if (proveedor != null && !proveedores.Contains(proveedor))
            {
                proveedores.Add(proveedor);
            }
            return texto;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return ProviderName + " " + Recibir("AS_GetRecords", ProviderName, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return ProviderName + " " + Recibir("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames", null);
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            OwnerData = Recibir("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return ProviderName + " " + Recibir("AS_RowRequest", ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Recibir("AS_Execute", ProviderName, CommandText, Params);
            OwnerData = ProviderName;
        }

        /// <summary>
        /// pDataIN[0] is the user: a non-empty one logs the session in and is echoed back.
        /// </summary>
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            Console.WriteLine("ProgramLogin " + usuario);
            logueado = usuario != "";
            pDataOUT = logueado ? new object[] { usuario } : new object[0];
            pStError = logueado ? "" : "Usuario vacío: no se puede ingresar al servidor de aplicaciones";
            return logueado ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", null, pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor", null);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", null, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", null, pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Array.ConvertAll(pArrPrograma, programa => (object)(pStCodUsua + "/" + programa + "?" + pStParams));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", null, pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", null, pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", null, pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
