using System;
using System.Text.RegularExpressions;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace ZendaVik.SqlScriptGenerator.Management
{
    /// <summary>The object for implementing an Add-in.</summary>
    /// <seealso class='IDTExtensibility2' />
    public class Connect : IDTExtensibility2
    {
        private DTE2 _applicationObject;
        internal AddIn _addInInstance;
        IObjectExplorerService _objectExplorer;
        static ScriptToSSG scriptMenu;
        HierarchyObject _Menu;  //menu singleton
        /// <summary>Implements the constructor for the Add-in object. Place your initialization code within this method.</summary>
        public Connect()
        {
        }

        /// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
        /// <param term='application'>Root object of the host application.</param>
        /// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
        /// <param term='addInInst'>Object representing this Add-in.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            _applicationObject = (DTE2)application;
            _addInInstance = (AddIn)addInInst;
            IObjectExplorerService objectExplorer = ServiceCache.GetObjectExplorer();
            IObjectExplorerEventProvider provider =(IObjectExplorerEventProvider)
                objectExplorer.GetService(typeof(IObjectExplorerEventProvider));
            // Selection changes drive both adding the menu entry and updating which database and
            // table it acts on.
            provider.SelectionChanged +=new NodesChangedEventHandler(OnSelectionChanged);
        }

        private void OnSelectionChanged(object sender, NodesChangedEventArgs args)
        {
            INodeInformation[] info;
            IObjectExplorerService objectExplorer = ServiceCache.GetObjectExplorer();
            int count;
            objectExplorer.GetSelectedNodes(out count, out info);
            // Only the first selected node is used when several are selected.
            INodeInformation node = count > 0 ? info[0] : null;
            string server;
            string database;
            string table;
            // The entry is added once, on the first selection inside a database, and attached to
            // that node's menu handler; later selections reuse the same entry.
            if(CheckDatabaseSelected(node,out server,out database,out table))
                if (_Menu == null)
                {
                    scriptMenu = new ScriptToSSG(_applicationObject, "Backup to script with Sql Script Generator");
                    _Menu = (HierarchyObject)node.GetService(typeof(IMenuHandler));
                    _Menu.AddChild(string.Empty,scriptMenu);
                }
            // The entry is static, so after it exists every selection change overwrites its
            // target, including with empty strings when the new node lies outside a database.
            if (scriptMenu != null)
            {
                scriptMenu.Server = server;
                scriptMenu.Database = database;
                scriptMenu.Table = table;
                scriptMenu.ConnectionInfo = node == null ? null : node.Connection;
            }
            
        }

        /// <summary>
        /// Returns true only when the node's context path names a database; server, database and
        /// table are set to empty strings where no match is found.
        /// </summary>
        private bool CheckDatabaseSelected(INodeInformation node, out string server, out string database, out string table)
        {
            if (node == null)
            {
                server = "";
                database = "";
                table = "";
                return false;
            }
            string currentElementSelect = node.Context;

            server = GetNodeName("Server", currentElementSelect);
            database = GetNodeName("Database", currentElementSelect);
            table = GetNodeName("Table", currentElementSelect);            
            if(database.Length>0)
                return true;
            return false;
        }

        private string GetNodeName(string name, string currentElementSelect)
        {
            // Matches name[@Name='value'] in the node context. The group is lazy, so it stops at the
            // first closing quote even when later quoted segments follow.
            string pattern = name+"\\[\\@Name='(.+?)'";
            Match m=Regex.Match(currentElementSelect, pattern);
            // Returns an empty string rather than null when there is no match, which lets callers
            // test Length without a null check.
            if (m.Groups.Count == 2 && m.Groups[1].Success)
                return m.Groups[1].Value;
            return "";
        }

        /// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
        /// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            IObjectExplorerEventProvider provider = (IObjectExplorerEventProvider)
                ServiceCache.GetObjectExplorer().GetService(typeof(IObjectExplorerEventProvider));
            provider.SelectionChanged -= new NodesChangedEventHandler(OnSelectionChanged);
        }

        /// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification that the collection of Add-ins has changed.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />		
        public void OnAddInsUpdate(ref Array custom)
        {
        }

        /// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnStartupComplete(ref Array custom)
        {
        }

        /// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnBeginShutdown(ref Array custom)
        {
        }

    }
}
