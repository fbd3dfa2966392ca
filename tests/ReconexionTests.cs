/*
 * Reiniciar aborts the server and reopens it on the same port, which breaks the existing sessions.
 * These tests check that KBpPevpr then logs in again and repeats the call, that it does not resend
 * AS_ApplyUpdates or EjecutarSQL after a timeout, and how a failed login surfaces. The server is
 * again opened for each test.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace KBpPevprBD.Tests
{
    public class ReconexionTests : IDisposable
    {
        private readonly Servidor servidor = new Servidor();

        public void Dispose()
        {
            servidor.Dispose();
        }

        [Fact]
        public void RetryingCallsLogInAgainAfterTheServerDropsTheSession()
        {
            KBpPevpr cliente = servidor.Conectar("ana");
            servidor.Reiniciar();
            int registros;
            object parametros = "p";
            object propietario = "";
            // The new session would refuse a call without a login, so the echoed answer shows that
            // the client logged in again as "ana" and repeated the call.
            Assert.Equal("Empleados {SELECT, {p}}", cliente.AS_GetRecords("Empleados", -1, out registros, 0, "SELECT", ref parametros, ref propietario));
        }

        /// <summary>
        /// The stand-in's console: it keeps each line and holds the call that writes it for two
        /// seconds, so that the call runs on the server but its answer comes too late.
        /// </summary>
        private class ConsolaLenta : StringWriter
        {
            /// <summary>
            /// The server prints each call before it checks the login, so this sleep delays every
            /// answer past the one-second timeout after the call has been recorded.
            /// </summary>
            public override void WriteLine(string linea)
            {
                base.WriteLine(linea);
                Thread.Sleep(2000);
            }
        }

        [Fact]
        public void UpdatesAndSQLThatTimeOutAreNotSentAgain()
        {
            KBpPevpr cliente = servidor.Conectar("ana");
            // The private field com holds the channel, and its OperationTimeout is set to one
            // second. It is set again before the second call so that it applies to whatever
            // channel com holds at that moment.
            FieldInfo com = typeof(KBpPevpr).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
            ConsolaLenta consola = new ConsolaLenta();
            TextWriter salidaConsola = Console.Out;
            // The server runs in this process, so redirecting Console captures the lines it
            // prints.
            Console.SetOut(consola);
            try
            {
                ((IContextChannel)com.GetValue(cliente)).OperationTimeout = TimeSpan.FromSeconds(1);
                int errores;
                object propietario = "";
                Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("Empleados", "delta", 0, out errores, ref propietario));

                ((IContextChannel)com.GetValue(cliente)).OperationTimeout = TimeSpan.FromSeconds(1);
                object salida;
                string error;
                Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "INSERT" }, out salida, out error));
                // The console is restored before the last call so that it answers in time and its
                // line is not counted.
                Console.SetOut(salidaConsola);
                Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            }
            finally
            {
                Console.SetOut(salidaConsola);
            }
            string[] lineas = consola.ToString().Split('\n');
            // Each timed-out operation appears exactly once, so neither was sent a second time.
            Assert.Single(lineas, l => l.StartsWith("AS_ApplyUpdates"));
            Assert.Single(lineas, l => l.StartsWith("EjecutarSQL"));
        }

        [Fact]
        public void RefusedReLoginEndsInComExceptionWithTheServerText()
        {
            KBpPevpr cliente = servidor.Conectar("");
            servidor.Reiniciar();
            object salida;
            string error;
            // After the restart the client tries to log in again with the empty user, and the
            // refusal text reaches the caller inside the COMException.
            COMException e = Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.StartsWith("Usuario vacío", e.Message);
        }

        [Fact]
        public void LoginThatNeverReachesTheServerReturnsOne()
        {
            KBpPevpr cliente = servidor.Conectar("ana");
            servidor.Reiniciar();
            object salida;
            string error;
            // ProgramLogin on the broken session is not retried: it reports the failure as 1 with
            // a non-empty error and does not throw.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.NotEmpty(error);
        }
    }
}
