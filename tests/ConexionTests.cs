/*
 * Checks the connection rules of KBpPevpr against a server opened on its own free port. The rules
 * are that Set_Appserver starts a new session, that ProgramLogin reports failure as 1 with the
 * server's text, that server faults reach the caller as COMException, how wrong argument types
 * fail, and that Dispose closes the channel. xUnit builds a new instance for each test, so each
 * test gets its own server.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KBpPevprBD.Tests
{
    public class ConexionTests : IDisposable
    {
        private readonly Servidor servidor = new Servidor();

        public void Dispose()
        {
            servidor.Dispose();
        }

        [Fact]
        public void SetAppserverOpensANewSessionOnTheGivenServer()
        {
            KBpPevpr cliente = servidor.Conectar("ana");
            cliente.BuscarFechaServidor();
            // The new session has not logged in, so the server refuses a call that worked one line
            // earlier.
            cliente.Set_Appserver("127.0.0.1", servidor.Puerto.ToString());
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLoginReturnsOneAndTheServerTextOrZeroAndTheServerDataOut()
        {
            KBpPevpr cliente = new KBpPevpr();
            cliente.Set_Appserver("127.0.0.1", servidor.Puerto.ToString());
            object salida;
            string error;
            // An empty user is refused: the result is 1, and error carries the server's own
            // message.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.StartsWith("Usuario vacío", error);
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
        }

        [Fact]
        public void FaultReachesTheCallerAsComExceptionWithTheServerText()
        {
            // Logging in with an empty user leaves the session without a login, so AS_GetRecords
            // faults and the message is exactly the server's FaultException text.
            KBpPevpr cliente = servidor.Conectar("");
            int registros;
            object parametros = "p";
            object propietario = "";
            COMException e = Assert.Throws<COMException>(() => cliente.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref propietario));
            Assert.Equal("Sesión sin ingreso: llame a ProgramLogin antes de AS_GetRecords", e.Message);
        }

        [Fact]
        public void WrongArgumentTypeFailsAsTheCodeSays()
        {
            KBpPevpr cliente = servidor.Conectar("ana");
            object salida;
            string error;
            // AS_DataRequest and Generic let the InvalidCastException from a string argument
            // escape as it is. ProgramLogin and EjecutarSQL turn it into a COMException, and
            // EjecutarSQL's message names the cast failure.
            Assert.Throws<InvalidCastException>(() => cliente.AS_DataRequest("Cargos", "texto"));
            Assert.Throws<InvalidCastException>(() => cliente.Generic("texto", out salida));
            Assert.Throws<COMException>(() => cliente.ProgramLogin("texto", out salida, out error));
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => cliente.EjecutarSQL("texto", out salida, out error)).Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KBpPevpr cliente = servidor.Conectar("ana");
            cliente.Dispose();
            // After Dispose, a call fails as a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => cliente.BuscarFechaServidor()).Message);
        }
    }
}
