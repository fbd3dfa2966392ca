/*
 * Shows the call order a COM caller follows with KBpPevpr: Set_Appserver names the server,
 * ProgramLogin logs the session in, and only then do the other calls run. It reads HOST, PORT and
 * USER from the arguments, prints the server date and one AS_GetRecords answer, and runs args[3]
 * through EjecutarSQL when it is given.
 */
using System;
using KBpPevprBD;

namespace Example
{
    /// <summary>
    /// Plays the COM caller: creates KBpPevpr, as CreateObject("KBpPevprBD.KBpPevpr") would, and
    /// calls it. Arguments: HOST PORT USER [SQL].
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (KBpPevpr servidor = new KBpPevpr())
            {
                servidor.Set_Appserver(args[0], args[1]);
                object datosSalida;
                string error;
                // A result of 1 means the login failed, with the server's text in error; the
                // server refuses every later call on a session that has not logged in, so the
                // program stops here.
                if (servidor.ProgramLogin(new object[] { args[2] }, out datosSalida, out error) == 1)
                {
                    Console.WriteLine("Error: " + error);
                    return;
                }
                Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());

                int registros;
                // DBNull.Value as Params is sent as one empty string, so the server counts one
                // parameter.
                object parametros = DBNull.Value;
                object propietario = "";
                Console.WriteLine("AS_GetRecords: " + servidor.AS_GetRecords("Empleados", -1, out registros, 0,
                    "SELECT * FROM Empleados", ref parametros, ref propietario));

                if (args.Length > 3)
                {
                    object resultado;
                    servidor.EjecutarSQL(new object[] { args[3] }, out resultado, out error);
                    Console.WriteLine("EjecutarSQL: " + string.Join(", ", (object[])resultado) + error);
                }
            }
        }
    }
}
