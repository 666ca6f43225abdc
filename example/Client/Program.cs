// Hace la parte del programa cliente Delphi: crea AppServerProxy, fija el servidor, inicia la sesion y lo llama.
using System;
using AppServerBridge;

namespace Client
{
    class Program
    {
        static int Main(string[] args)
        {
            AppServerProxy proxy = new AppServerProxy();
            // The first two arguments are the server's host and port, and the next two are the
            // user and password.
            proxy.Set_Appserver(args[0], args[1]);
            object data;
            string error;
            // A result of 1 means the login was refused, and error then holds the text to show.
            if (proxy.ProgramLogin(new object[] { args[2], args[3] }, out data, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());
            foreach (object name in (object[])proxy.AS_GetProviderNames())
            {
                Console.WriteLine("Proveedor: " + name);
            }
            proxy.Dispose();
            return 0;
        }
    }
}
