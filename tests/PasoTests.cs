/*
 * Checks the calls that KBpPevpr forwards without changing them. Each one is compared with what
 * the server echoes back or computes from its input. Every test logs in as "ana" first, except the
 * part that opens a second client with no login to show that the refusals reach the caller.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KBpPevprBD.Tests
{
    /// <summary>
    /// The calls that KBpPevpr passes through as they are.
    /// </summary>
    public class PasoTests : IDisposable
    {
        private readonly Servidor servidor = new Servidor();
        private readonly KBpPevpr cliente;

        public PasoTests()
        {
            cliente = servidor.Conectar("ana");
        }

        public void Dispose()
        {
            cliente.Dispose();
            servidor.Dispose();
        }

        [Fact]
        public void GetProviderNames()
        {
            // The server stores each provider name the first time a call uses it, in order, and
            // AS_GetProviderNames joins the stored names with commas. Cargos comes first and
            // Empleados second.
            cliente.AS_DataRequest("Cargos", DBNull.Value);
            object propietario = "";
            cliente.AS_GetParams("Empleados", ref propietario);
            Assert.Equal("Cargos,Empleados", cliente.AS_GetProviderNames());
        }

        [Fact]
        public void GetParams()
        {
            object propietario = "dueño";
            // The server returns the provider name and replaces OwnerData with its input printed
            // as an array: "dueño" becomes {dueño}.
            Assert.Equal("Empleados", cliente.AS_GetParams("Empleados", ref propietario));
            Assert.Equal("{dueño}", propietario);
        }

        [Fact]
        public void RowRequest()
        {
            object propietario = "";
            Assert.Equal("Empleados {fila, 2}", cliente.AS_RowRequest("Empleados", "fila", 2, ref propietario));
        }

        [Fact]
        public void Execute()
        {
            object parametros = "p";
            object propietario = "";
            cliente.AS_Execute("Empleados", "UPDATE", ref parametros, ref propietario);
            // Params comes back as the text of {CommandText, Params}, and OwnerData is set to the
            // provider name.
            Assert.Equal("{UPDATE, p}", parametros);
            Assert.Equal("Empleados", propietario);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            // The server runs in the same process, so its clock matches the local one within the
            // one-minute window.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresaReachTheServer()
        {
            cliente.ActualizarSalidas("NOM01");
            cliente.AsignaEmpresa(new object[] { "EMP1" });
            // A second client on the same server has its own session, which has no login. Each
            // refusal message ends with the name of the refused operation.
            KBpPevpr sinIngreso = servidor.Conectar("");
            Assert.EndsWith("ActualizarSalidas", Assert.Throws<COMException>(() => sinIngreso.ActualizarSalidas("NOM01")).Message);
            Assert.EndsWith("AsignaEmpresa", Assert.Throws<COMException>(() => sinIngreso.AsignaEmpresa(new object[] { "EMP1" })).Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            object salida;
            cliente.BuscarPathProgramaArreglo(new object[] { "nomina", "vacaciones" }, "p=1", "A", "ana", out salida);
            // The server builds user/program?params for each entry, in order.
            Assert.Equal(new object[] { "ana/nomina?p=1", "ana/vacaciones?p=1" }, salida);
        }

        [Fact]
        public void GenerarRMT()
        {
            // The server answers with the number of elements sent, which is 3.
            Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
        }
    }
}
