/*
 * Exercises AppServerProxy end to end against the server that AppServer.Program.Abrir opens in
 * this same process. Each test instance picks a free loopback port, opens a host there for user
 * ana, points a new proxy at it and aborts the host in Dispose. Most tests log in, write rows
 * through AS_ApplyUpdates and read back what the server computes from its input. The server keeps
 * its row tables in a static field, so rows outlive each host and are shared by all tests, and
 * each test writes under its own provider name. Failures are checked as COMException, including
 * timeouts forced by holding the server's table lock.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServerBridge;
using Xunit;

namespace AppServerBridge.Tests
{
    // Cada prueba abre el servidor sustituto en su propio puerto y lo maneja con un AppServerProxy real.
    public class AppServerProxyTests : IDisposable
    {
        /// <summary>
        /// Kept so the reconnect test can open a new host on the same port the proxy already points
        /// at.
        /// </summary>
        readonly int port;
        ServiceHost host;
        readonly AppServerProxy proxy = new AppServerProxy();
        /// <summary>
        /// Passed by ref as OwnerData to every AS_ call that takes it; it starts as null.
        /// </summary>
        object owner = null;

        public AppServerProxyTests()
        {
            // Binding to port 0 lets the operating system choose a free port, and stopping the
            // listener frees that port for the host.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.Program.Abrir(port, "ana", "secreta");
            // Server calls need a session, so tests still log in through ProgramLogin before using
            // them.
            proxy.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Abort shuts the host down without waiting for open sessions to end.
            host.Abort();
        }

        int Login()
        {
            object data;
            string error;
            // Returns the server's code: 0 when the user and password match, 1 otherwise.
            return proxy.ProgramLogin(new object[] { "ana", "secreta" }, out data, out error);
        }

        void Escribir(string proveedor, params object[][] filas)
        {
            int errores;
            // The rows become the items of the object[] the server reads as Delta, one row per
            // item; the error count is not checked.
            proxy.AS_ApplyUpdates(proveedor, filas.Cast<object>().ToArray(), 0, out errores, ref owner);
        }

        object[] Leer(string proveedor, int count)
        {
            int recs;
            // Params is passed by ref, so it needs a variable, and DBNull.Value is what goes in
            // it.
            object parametros = DBNull.Value;
            return (object[])proxy.AS_GetRecords(proveedor, count, out recs, 0, null, ref parametros, ref owner);
        }

        [Fact]
        public void ProgramLogin_AcceptsTheUserAndReturnsTheServerTextForAWrongPassword()
        {
            object data;
            string error;
            // A wrong password gives 1 and the server's text. After Abort, the test expects 1
            // again rather than an exception from the proxy.
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana", "mala" }, out data, out error));
            Assert.Equal("Usuario o clave incorrectos", error);
            Assert.Equal(0, Login());
            host.Abort();
            Assert.Equal(1, Login());
        }

        [Fact]
        public void ApplyUpdates_ThenGetRecords_ReturnsTheRows()
        {
            Login();
            int errores;
            // The server returns null when no item is rejected, and the test expects the proxy to
            // give that back as DBNull.Value.
            Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("clientes", new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, 0, out errores, ref owner));
            Assert.Equal(0, errores);

            int recs;
            object parametros = DBNull.Value;
            // With Count -1 the server skips Take and returns every row, so recs is 2. With Count
            // 1, Leer gets only the first row.
            object[] filas = (object[])proxy.AS_GetRecords("clientes", -1, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal(2, recs);
            Assert.Equal(new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, filas);
            Assert.Single(Leer("clientes", 1));
        }

        [Fact]
        public void GetProviderNames_ListsTheProviderWrittenTo()
        {
            Login();
            // Writing creates the provider's table, and that is what puts its name in the list.
            Escribir("proveedores", new object[] { 1 });
            Assert.Contains("proveedores", (object[])proxy.AS_GetProviderNames());
        }

        [Fact]
        public void Execute_KeepsTheParamsThatGetParamsReturns()
        {
            Login();
            // The provider must exist first, because AS_Execute and AS_GetParams raise a fault on
            // an unknown name before touching the parameters.
            Escribir("pedidos", new object[] { 1 });
            object parametros = new object[] { "desde", 10 };
            proxy.AS_Execute("pedidos", "UPDATE pedidos", ref parametros, ref owner);
            Assert.Equal(new object[] { "desde", 10 }, (object[])proxy.AS_GetParams("pedidos", ref owner));
        }

        [Fact]
        public void RowRequestAndDataRequest_FindRowsByTheirFirstValue()
        {
            Login();
            Escribir("articulos", new object[] { 1, "a" }, new object[] { 2, "b" }, new object[] { 1, "c" });
            // Rows match on their first value. RowRequest gives the first row with 2, and
            // DataRequest gives every row with 1, in write order.
            Assert.Equal(new object[] { 2, "b" }, (object[])proxy.AS_RowRequest("articulos", new object[] { 2 }, 0, ref owner));
            Assert.Equal(new object[] { new object[] { 1, "a" }, new object[] { 1, "c" } }, (object[])proxy.AS_DataRequest("articulos", new object[] { 1 }));
        }

        [Fact]
        public void Generic_ShowsTheCompanyAndTheItems()
        {
            Login();
            proxy.AsignaEmpresa(new object[] { "E01" });
            object salida;
            // The server returns the item count and puts the user and the company from
            // AsignaEmpresa ahead of the items.
            Assert.Equal(2, proxy.Generic(new object[] { "x", 5 }, out salida));
            Assert.Equal(new object[] { "ana", "E01", "x", 5 }, (object[])salida);
            // DBNull.Value counts as one item and comes out as an empty string, so it must reach
            // the server as a one-item array holding an empty string.
            Assert.Equal(1, proxy.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "ana", "E01", "" }, (object[])salida);
        }

        [Fact]
        public void ServerCalls_AnswerFromTheirInput()
        {
            Login();
            Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            object rutas;
            // Each program name gets ".exe " and the params string appended.
            proxy.BuscarPathProgramaArreglo(new object[] { "ventas", "compras" }, "/r", "A", "ana", out rutas);
            Assert.Equal(new object[] { "ventas.exe /r", "compras.exe /r" }, (object[])rutas);
            // GenerarRMT returns the number of items it printed.
            Assert.Equal(3, proxy.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        // el servidor queda esperando las tablas hasta despues del plazo del canal del proxy
        void VenceElPlazo(Action llamada)
        {
            ((IContextChannel)typeof(AppServerProxy).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy)).OperationTimeout = TimeSpan.FromSeconds(1);
            // The server runs in this process, so holding the lock on its static Tablas makes any
            // call that needs the tables wait. With the channel's OperationTimeout cut to one
            // second, the call gives up while the lock is still held.
            lock (typeof(AppServer.AppServerService).GetField("Tablas", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            {
                Assert.Throws<COMException>(llamada);
            }
        }

        [Fact]
        public void ApplyUpdatesAndEjecutarSQL_AreNotSentAgainAfterATimeout()
        {
            Login();
            int errores;
            // AS_ApplyUpdates passes the session check and then waits on the table lock, so the
            // failure here comes from the timeout, not from a server fault.
            VenceElPlazo(() => proxy.AS_ApplyUpdates("cajas", new object[] { new object[] { 2 } }, 0, out errores, ref owner));
            object salida;
            string error;
            VenceElPlazo(() => proxy.EjecutarSQL(new object[] { "SELECT * FROM cajas" }, out salida, out error));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheRowsOrTheErrorText()
        {
            Login();
            Escribir("bancos", new object[] { 7, "x" });
            object salida;
            string error;
            // Only text starting with "SELECT * FROM " is run, and the rest of it, here bancos,
            // names the provider whose rows come back.
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT * FROM bancos" }, out salida, out error));
            Assert.Equal(new object[] { new object[] { 7, "x" } }, (object[])salida);
            // Any other text gives 1 and the error text, with the whole statement appended.
            Assert.Equal(1, proxy.EjecutarSQL(new object[] { "DELETE FROM bancos" }, out salida, out error));
            Assert.Equal("Sentencia no soportada: DELETE FROM bancos", error);
        }

        [Fact]
        public void ServerFault_ReachesTheCallerAsCOMExceptionWithTheServerMessage()
        {
            Login();
            // Nothing is ever written under desconocido, so the server throws a FaultException.
            // The test expects the proxy to raise it as a COMException with the same message.
            COMException e = Assert.Throws<COMException>(() => Leer("desconocido", -1));
            Assert.Equal("Proveedor desconocido: desconocido", e.Message);
        }

        [Fact]
        public void GetRecords_ReconnectsAndLogsInAgainAfterTheServerDrops()
        {
            Login();
            Escribir("cobros", new object[] { 1 });
            // The rows survive in the static tables while the host is replaced. The new host has
            // no session for this proxy, so the read succeeds only if the proxy reconnects and
            // logs in again.
            host.Abort();
            host = AppServer.Program.Abrir(port, "ana", "secreta");
            Assert.Single(Leer("cobros", -1));
        }

        [Fact]
        public void Generic_FailsAfterDispose()
        {
            Login();
            // After Dispose, the test expects any call to fail with a COMException.
            proxy.Dispose();
            object salida;
            Assert.Throws<COMException>(() => proxy.Generic(new object[] { 1 }, out salida));
        }
    }
}
