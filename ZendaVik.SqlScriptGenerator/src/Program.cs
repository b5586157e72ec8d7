/*
 * Builds the server explorer for the server named on the command line and scripts a database when
 * the user picks one. CreateExplorer only builds and wires the window, so the tests can show it
 * themselves. ScriptDatabase lists the tables through the explorer and lets the user edit the
 * options in a modal dialog. It then runs SqlGenerator and shows either the script or the error.
 */
using System;
using System.Collections.Generic;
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
            Application.Run(CreateExplorer(args));
        }

        internal static ServerExplorerWindow CreateExplorer(string[] args)
        {
            ServerExplorerWindow explorer = new ServerExplorerWindow();
            // args[0] must be given; with no arguments this throws IndexOutOfRangeException.
            explorer.Servers = new string[] { args[0] };
            // With only two arguments the user name is ignored and the default authentication
            // stays in place.
            if (args.Length > 2)
            {
                explorer.AuthenticationMethod = AuthenticationMethods.SqlServer;
                explorer.Username = args[1];
                explorer.Password = args[2];
            }
            explorer.OnDataBaseChanged += new ServerExplorerWindow.DataBaseChanged(ScriptDatabase);
            return explorer;
        }

        /// <summary>
        /// Scripts every base table of the picked database, as the add-in does for a database node.
        /// </summary>
        private static void ScriptDatabase(object sender, string serverName, string databaseName)
        {
            ServerExplorerWindow explorer = (ServerExplorerWindow)sender;
            List<string> tables = new List<string>();
            foreach (TreeNode table in explorer.LoadTables(serverName, databaseName))
            {
                tables.Add(table.Text);
            }
            SqlGeneratorOptions option = new SqlGeneratorOptions();
            // InsertOnly is the one query type that Generate accepts for a table without a primary
            // key.
            option.QueryType = TypeOfQuery.InsertOnly;
            option.Tables = tables.ToArray();
            SqlGeneratorOptionsWindow optionWindow = new SqlGeneratorOptionsWindow();
            optionWindow.SSGPropertyGrid.SelectedObject = option;
            // Cancel scripts nothing.
            if (optionWindow.ShowDialog() != DialogResult.OK)
                return;

            SqlGenerator ssg = new SqlGenerator(explorer.GetConnectionString(serverName, databaseName), databaseName, option);
            try
            {
                ssg.Generate();
            }
            catch (Exception ex)
            {
                // A keyless table under another query type, or a database error, ends here, and no
                // script window opens.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Form scriptWindow = new Form();
            scriptWindow.Text = databaseName;
            TextBox scriptBox = new TextBox();
            scriptBox.Multiline = true;
            scriptBox.ReadOnly = true;
            scriptBox.ScrollBars = ScrollBars.Both;
            scriptBox.Dock = DockStyle.Fill;
            scriptBox.Text = ssg.Script;
            scriptWindow.Controls.Add(scriptBox);
            scriptWindow.Show();
        }
    }
}
