/*
 * Acts as an Object Explorer menu item that turns the selected database or table into a SQL script
 * and opens it in a new query window. Its Server, Database, Table and ConnectionInfo properties
 * must be filled before Invoke runs, because GenerateScript and GetConnectionString read the
 * fields directly. Invoke builds a connection string and chooses the table list. It then lets the
 * user edit generator options in a dialog and runs SqlGenerator. Only when text comes back does it
 * open a blank SQL script on the same connection and append the text.
 */
using System;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using EnvDTE80;
using EnvDTE;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;
using System.Data.SqlClient;
using System.Data;

namespace ZendaVik.SqlScriptGenerator.Management
{
    class ScriptToSSG : ToolsMenuItemBase
    {
        DTE2 applicationObject;
        string server;
        string database;
        string table;
        UIConnectionInfo connectionInfo;
        public string Server
        {
            get { return server; }
            set { server = value; }
        }
        public string Database
        {
            get { return database; }
            set { database = value; }
        }

        public string Table
        {
            get { return table; }
            set { table = value; }
        }

        public UIConnectionInfo ConnectionInfo
        {
            get { return connectionInfo; }
            set { connectionInfo = value; }
        }
        public ScriptToSSG(DTE2 applicationObject,
            string text)
        {
            this.applicationObject = applicationObject;
            Text = text;
        }

        protected override void Invoke()
        {
            // The connection, Database and Table all come from the browser selection.
            IScriptFactory scriptFactory = ServiceCache.ScriptFactory;
            // A cancelled dialog or a failed generation yields null, so no blank window is opened
            // in those cases.
            string generatedScript = GenerateScript(connectionInfo);
            if (generatedScript!=null && generatedScript.Length > 0)
                AddScriptToCurrentEnvironment(scriptFactory, connectionInfo, generatedScript);
        }

        public override object Clone()
        {
            // Hands back this same instance, so a clone shares the selection fields that later
            // assignments change.
            return this;
        }
        private void AddScriptToCurrentEnvironment(IScriptFactory scriptFactory, UIConnectionInfo connectionInfo, string generatedScript)
        {
            // The blank script must be created first: the next line reads ActiveDocument and
            // relies on that new window being the active one, then appends the script at its end
            // point.
            scriptFactory.CreateNewBlankScript(ScriptType.Sql, connectionInfo, null);
            Document doc = applicationObject.ActiveDocument;
            TextDocument txtdoc = (TextDocument)doc.Object(null);
            EditPoint editPoint = txtdoc.EndPoint.CreateEditPoint();
            editPoint.Insert(generatedScript);
            
        }
        private string GenerateScript(UIConnectionInfo connectionInfo)
        {
            string script = null;
            string connectionString=GetConnectionString(connectionInfo);
            string[] tables;
            // A null or empty table name scripts every base table of the database; a named table
            // scripts just that one.
            if (table == null || table.Length == 0)
                tables = GetTables(connectionString);
            else
                tables = new string[] { table };
            // These are the defaults shown in the dialog: insert statements only and no delete
            // statements, which the user may change before pressing OK.
            SqlGeneratorOptions option = new SqlGeneratorOptions();
            option.GenerateDeleteStatement = false;
            option.QueryType = TypeOfQuery.InsertOnly;
            option.Tables = tables;
            SqlGeneratorOptionsWindow optionWindow = new SqlGeneratorOptionsWindow();
            optionWindow.SSGPropertyGrid.SelectedObject = option;

            if (optionWindow.ShowDialog() == DialogResult.OK)
            {
                SqlGenerator ssg = new SqlGenerator(connectionString, database, option);
                try
                {
                    ssg.Generate();
                    script = ssg.Script;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    
                }
            }
            return script; 
        }  
      
        private string[] GetTables(string connectionString)
        {
            DataTable schemaTable;
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // Restrictions are catalog, owner, table name and type, so this lists only base
                // tables, not views, in the selected database.
                schemaTable = conn.GetSchema("Tables", new string[4] { database, null, null, "BASE TABLE" });
            }
            string[] tables = new string[schemaTable.Rows.Count];
            int i = 0;
            foreach (DataRow dr in schemaTable.Rows)
            {
                // Column 2 of the Tables schema is the table name, so the schema part is dropped:
                // dbo.Orders and sales.Orders both become Orders.
                tables[i++] = (string)dr[2];
            }
            return tables;
        }

        private string GetConnectionString(UIConnectionInfo connectionInfo)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = connectionInfo.ServerName ?? string.Empty;
            // The catalog comes from the Database property, not from the connection info.
            builder.InitialCatalog = database ?? string.Empty;
            // An AuthenticationType of 0 uses Windows integrated security; any other value logs in
            // with the stored user name and password, with nulls turned into empty strings.
            if (connectionInfo.AuthenticationType == 0)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = connectionInfo.UserName ?? string.Empty;
                builder.Password = connectionInfo.Password ?? string.Empty;
            }
            return builder.ConnectionString;
        }

        private void InsertToNewWindow(string script)
        {

            IScriptFactory scriptFactory = ServiceCache.ScriptFactory;
            scriptFactory.CreateNewBlankScript(ScriptType.Sql, connectionInfo, null);
        }
    }
}
