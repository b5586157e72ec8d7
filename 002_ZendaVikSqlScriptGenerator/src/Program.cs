using System;
using System.Windows.Forms;

namespace ZendaVik.SqlScriptGenerator
{
    static class Program
    {
        /// <summary>
        /// Arguments: server, and optionally user and password for a SQL Server login.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            ServerExplorerWindow explorer = new ServerExplorerWindow();
            explorer.Servers = new string[] { args[0] };
            if (args.Length > 2)
            {
                explorer.AauthenticationMethod = AuthenticationMethods.SqlServer;
                explorer.Username = args[1];
                explorer.Password = args[2];
            }
            Application.Run(explorer);
        }
    }
}
