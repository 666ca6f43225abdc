// Stand-in for the application server (the KGnGpiobWCF service), which can't be had here.
// It serves IAppServerService over net.tcp with plain rules, each answer computed from the
// call and the server's state, so that AppServerProxy has a server to reach.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    public class Program
    {
        static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Servidor escuchando en " + host.Description.Endpoints[0].Address + " (Enter para terminar)");
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            host.Close();
        }

        public static ServiceHost Abrir(int port, string user, string password)
        {
            ServiceHost host = new AppServerHost(user, password);
            ValreviaDiscovery.KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/").Contract);
            host.Open();
            return host;
        }
    }

    public class AppServerHost : ServiceHost
    {
        public readonly string User;
        public readonly string Password;

        public AppServerHost(string user, string password) : base(typeof(AppServerService))
        {
            User = user;
            Password = password;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        // tablas y parametros de cada proveedor, comunes a todas las sesiones
        static readonly Dictionary<string, List<object[]>> Tablas = new Dictionary<string, List<object[]>>();
        static readonly Dictionary<string, object> Parametros = new Dictionary<string, object>();

        string usuario;
        object empresa;

        void ComprobarSesion()
        {
            if (usuario == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        // llamar dentro de lock (Tablas)
        List<object[]> Tabla(string ProviderName)
        {
            ComprobarSesion();
            List<object[]> tabla;
            if (!Tablas.TryGetValue(ProviderName, out tabla))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            return tabla;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            AppServerHost host = (AppServerHost)OperationContext.Current.Host;
            pDataOUT = null;
            pStError = "";
            if (Equals(pDataIN[0], host.User) && Equals(pDataIN[1], host.Password))
            {
                usuario = host.User;
                pDataOUT = new object[] { usuario };
                return 0;
            }
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ComprobarSesion();
            List<object> rechazados = new List<object>();
            lock (Tablas)
            {
                if (!Tablas.ContainsKey(ProviderName))
                {
                    Tablas[ProviderName] = new List<object[]>();
                }
                foreach (object item in (object[])Delta)
                {
                    if (item is object[])
                        Tablas[ProviderName].Add((object[])item);
                    else
                        rechazados.Add(item);
                }
            }
            ErrorCount = rechazados.Count;
            return ErrorCount == 0 ? null : rechazados.ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (Tablas)
            {
                IEnumerable<object[]> filas = Tabla(ProviderName);
                object[] result = (Count >= 0 ? filas.Take(Count) : filas).ToArray<object>();
                RecsOut = result.Length;
                return result;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            lock (Tablas)
            {
                return Tabla(ProviderName).Where(f => Equals(f[0], Data[0])).ToArray<object>();
            }
        }

        public object AS_GetProviderNames()
        {
            ComprobarSesion();
            lock (Tablas)
            {
                return Tablas.Keys.ToArray<object>();
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Tablas)
            {
                Tabla(ProviderName);
                object parametros;
                return Parametros.TryGetValue(ProviderName, out parametros) ? parametros : new object[0];
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Tablas)
            {
                return Tabla(ProviderName).FirstOrDefault(f => Equals(f[0], ((object[])Row)[0]));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Tablas)
            {
                Tabla(ProviderName);
                Parametros[ProviderName] = Params;
            }
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ComprobarSesion();
            string sql = (string)pDataIN[0];
            pDataOUT = null;
            pStError = "";
            if (sql.StartsWith("SELECT * FROM "))
            {
                lock (Tablas)
                {
                    pDataOUT = Tabla(sql.Substring("SELECT * FROM ".Length)).ToArray<object>();
                }
                return 0;
            }
            pStError = "Sentencia no soportada: " + sql;
            return 1;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ComprobarSesion();
            empresa = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ComprobarSesion();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ComprobarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ComprobarSesion();
            Console.WriteLine(usuario + " salió de " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ComprobarSesion();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ComprobarSesion();
            foreach (object item in pDataIN)
            {
                Console.WriteLine(item);
            }
            return pDataIN.Length;
        }
    }
}
