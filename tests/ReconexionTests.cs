using System;
using System.Runtime.InteropServices;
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
            Assert.Equal("Empleados {SELECT, {p}}", cliente.AS_GetRecords("Empleados", -1, out registros, 0, "SELECT", ref parametros, ref propietario));

            servidor.Reiniciar();
            object salida;
            string error;
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);
        }

        [Fact]
        public void RefusedReLoginEndsInComExceptionWithTheServerText()
        {
            KBpPevpr cliente = servidor.Conectar("");
            servidor.Reiniciar();
            object salida;
            string error;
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
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.NotEmpty(error);
        }
    }
}
