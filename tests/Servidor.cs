using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KBpPevprBD;
using Xunit;

// Mono's configuration system is not safe while several threads load it at once, and every
// ServiceHost and ChannelFactory loads it: the test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KBpPevprBD.Tests
{
    /// <summary>
    /// The stand-in application server, opened in-process on a free loopback port of its own.
    /// </summary>
    public class Servidor : IDisposable
    {
        private ServiceHost host;
        public readonly int Puerto;

        public Servidor()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.AppServerService.Iniciar(Puerto);
        }

        /// <summary>
        /// A KBpPevpr connected to this server, as a COM caller sets it up, logged in as usuario.
        /// </summary>
        public KBpPevpr Conectar(string usuario)
        {
            KBpPevpr servidor = new KBpPevpr();
            servidor.Set_Appserver("127.0.0.1", Puerto.ToString());
            object datosSalida;
            string error;
            servidor.ProgramLogin(new object[] { usuario }, out datosSalida, out error);
            return servidor;
        }

        /// <summary>
        /// Closes the server and opens it again on the same port, which breaks every session.
        /// </summary>
        public void Reiniciar()
        {
            host.Abort();
            host = AppServer.AppServerService.Iniciar(Puerto);
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
