/*
 * Dockable window that shows the databases of a SQL Server as a tree and reports which database
 * the user clicks. On Load it connects to the first entry of Servers, using credentials chosen by
 * AuthenticationMethod, Username and Password, and reads the "Databases" schema. It then adds one
 * server node with one child node per database, each tagged "DatabaseName". Clicking a tagged node
 * raises OnDataBaseChanged. LoadTables opens its own connection and returns table nodes that the
 * caller attaches. Servers and the credentials must be set before the window loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

using ZendaVik.SqlScriptGenerator.Properties;
using WeifenLuo.WinFormsUI.Docking;

namespace ZendaVik.SqlScriptGenerator
{
    public partial class ServerExplorerWindow : DockContent
    {
        /// <summary>
        /// Only element 0 is read, both on Load and on node clicks, so a null or empty array throws
        /// there.
        /// </summary>
        private string[] servers;
        /// <summary>
        /// Defaults to Windows, the first enum member, so integrated security is used unless the
        /// property is set.
        /// </summary>
        private AuthenticationMethods authenticationMethod;
        /// <summary>
        /// Used only when authenticationMethod is SqlServer; a null value becomes an empty string
        /// in the connection string.
        /// </summary>
        private String username;
        private String password;
        /// <summary>
        /// Handlers receive the server name and the clicked database name.
        /// </summary>
        public delegate void DataBaseChanged(object sender, string serverName, string databaseName);
        public event DataBaseChanged OnDataBaseChanged;

        public string[] Servers
        {
            get { return servers; }
            set { servers = value; }
        }

        public AuthenticationMethods AuthenticationMethod
        {
            get { return authenticationMethod; }
            set { authenticationMethod = value; }
        }

        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ServerExplorerWindow()
        {
            InitializeComponent();          

            // The designer declares imageList and serversExplorer, but they are created here,
            // after InitializeComponent has created ServerPanel to hold the tree.
            imageList = new ImageList();
            // These keys must match the ImageKey strings assigned in LoadServer.
            imageList.Images.Add("database", Resources.database);
            imageList.Images.Add("server", Resources.server);
            imageList.Images.Add("table", Resources.table);
            serversExplorer = new TreeView();
            serversExplorer.Dock = DockStyle.Fill;
            serversExplorer.ImageList = imageList;
            serversExplorer.NodeMouseClick += new TreeNodeMouseClickEventHandler(serversExplorer_NodeMouseClick);
            ServerPanel.Controls.Add(serversExplorer);
            serversExplorer.BringToFront();
          
        }

        /// <summary>
        /// The empty body does not call the base method, so the base handling of RightToLeftLayout
        /// changes never runs.
        /// </summary>
        protected override void OnRightToLeftLayoutChanged(EventArgs e)
        {
        }

        private void serversExplorer_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Server nodes have no tag, so the cast yields null and the test fails; because tag is
            // typed string, == compares text.
            String tag = (String) e.Node.Tag;
            if (tag == "DatabaseName" && OnDataBaseChanged != null)
            {
                // The server name comes from servers[0], not from the tree.
                OnDataBaseChanged(this, servers[0], e.Node.Text);
            }
        }

        private void LoadServer(string serverName)
        {
            string connectionString = GetConnectionString(serverName);
            DataTable databases;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // The connection has no initial catalog; column 0 of each returned row is the
                // database name, and the connection closes before the tree is built.
                databases = connection.GetSchema("Databases");
            }

            // Each call appends another server node, so loading the same server twice duplicates
            // it.
            TreeNode serverNode = serversExplorer.Nodes.Add(serverName);
            serverNode.ImageKey = "server";
            foreach (DataRow database in databases.Rows)
            {
                String databaseName = (String)database[0];
                TreeNode databaseNode = serverNode.Nodes.Add(databaseName);
                databaseNode.Tag = "DatabaseName";
                databaseNode.ImageKey = "database";
            }
        }

        /// <summary>
        /// For example, server "db1" with Windows yields "Data Source=db1;Integrated
        /// Security=True"; a null server gives an empty data source.
        /// </summary>
        public string GetConnectionString(string serverName)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = serverName ?? string.Empty;
            if (authenticationMethod == AuthenticationMethods.Windows)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = username ?? string.Empty;
                builder.Password = password ?? string.Empty;
            }

            return builder.ConnectionString;
        }

        /// <summary>
        /// Same as the single-argument overload, plus Initial Catalog set to databaseName.
        /// </summary>
        public string GetConnectionString(string serverName, string databaseName)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = serverName ?? string.Empty;
            builder.InitialCatalog = databaseName ?? string.Empty;
            if (authenticationMethod == AuthenticationMethods.Windows)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = username ?? string.Empty;
                builder.Password = password ?? string.Empty;
            }

            return builder.ConnectionString;
        }

        internal TreeNode[] LoadTables(string server, string database)
        {
            String connectionString = GetConnectionString(server, database);
            DataTable tables;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                // Restrictions are catalog, schema, table name and table type; "BASE TABLE" leaves
                // out views.
                tables = connection.GetSchema("Tables", new string[] { database, null, null, "BASE TABLE" });
            }
            List<TreeNode> tableNodes = new List<TreeNode>();

            foreach (DataRow table in tables.Rows)
            {
                // Column 2 is the table name; the schema is dropped, so equal names in two schemas
                // give two nodes with the same text.
                String tableName = (String) table.ItemArray[2];
                TreeNode tableItem = new TreeNode(tableName);
                tableNodes.Add(tableItem);
            }

            return tableNodes.ToArray();
        }

        private void ServerExplorerForm_Load(object sender, EventArgs e)
        {
            // Exceptions from connecting or reading the schema propagate out of the Load handler.
            LoadServer(servers[0]);
        }

        private void NewServerToolStripButton_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Not yet implemented");
        }
    }
}
