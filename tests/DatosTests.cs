/*
 * Checks how KBpPevpr shapes array, single, DBNull and null arguments before it sends them, and
 * how it maps the server's answers back. The server echoes its input as text, with arrays in
 * braces, after the provider name. So each expected string shows exactly what reached it. The
 * constructor logs in as "ana", so every call is accepted.
 */
using System;
using Xunit;

namespace KBpPevprBD.Tests
{
    public class DatosTests : IDisposable
    {
        private readonly Servidor servidor = new Servidor();
        private readonly KBpPevpr cliente;

        public DatosTests()
        {
            cliente = servidor.Conectar("ana");
        }

        public void Dispose()
        {
            cliente.Dispose();
            servidor.Dispose();
        }

        [Fact]
        public void GetRecordsSendsAnArrayAsItIsAndResetsParams()
        {
            int registros;
            object parametros = new object[] { "a", 2 };
            object propietario = "";
            // The server receives CommandText and the Params array unchanged and sets RecsOut to
            // the array length, which is 2 here. The caller's parametros is then reset to "".
            Assert.Equal("Empleados {SELECT, {a, 2}}", cliente.AS_GetRecords("Empleados", -1, out registros, 0, "SELECT", ref parametros, ref propietario));
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void GetRecordsWrapsASingleValueOrDBNullAndSendsNullCommandTextAsEmpty()
        {
            int registros;
            object parametros = 5;
            object propietario = "";
            // A null CommandText arrives as an empty string, and the single value 5 is wrapped as
            // {5}, so RecsOut is 1.
            Assert.Equal("Empleados {, {5}}", cliente.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref propietario));
            Assert.Equal(1, registros);
            parametros = DBNull.Value;
            // DBNull becomes a one-element array holding "", which prints as {} but still counts
            // as 1.
            Assert.Equal("Empleados {X, {}}", cliente.AS_GetRecords("Empleados", -1, out registros, 0, "X", ref parametros, ref propietario));
            Assert.Equal(1, registros);
        }

        [Fact]
        public void ApplyUpdatesReturnsErrorCountAndDBNullForANullResult()
        {
            int errores = -1;
            object propietario = "";
            // The server returns null, which the caller receives as DBNull.Value. The server's
            // ErrorCount of 0 overwrites the starting -1.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Empleados", "delta", 0, out errores, ref propietario));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void DataRequestSendsAnArrayAsItIsAndDBNullAsOneEmptyString()
        {
            Assert.Equal("Cargos {a, 1}", cliente.AS_DataRequest("Cargos", new object[] { "a", 1 }));
            // DBNull is sent as {""}, which the server prints as {}.
            Assert.Equal("Cargos {}", cliente.AS_DataRequest("Cargos", DBNull.Value));
        }

        [Fact]
        public void GenericSendsAnArrayAsItIsAndDBNullAsOneEmptyString()
        {
            object salida;
            Assert.Equal(2, cliente.Generic(new object[] { "a", 1 }, out salida));
            Assert.Equal(new object[] { "a", 1 }, salida);
            // Generic returns the server's pDataIN.Length, which is 1 for the one empty string
            // that DBNull becomes.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void EjecutarSQLReturnsTheServerAnswer()
        {
            object salida;
            string error;
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);
            Assert.Equal("", error);
        }
    }
}
