/*
 * Defines a parent menu entry with a fixed caption that holds one child, a ScriptToSSG item
 * labelled Insert Only, which is given the same host application object.
 */
using System;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using EnvDTE80;

namespace ZendaVik.SqlScriptGenerator.Management
{
    class ScriptToSSGMenu : ToolsMenuItemBase
    {
        DTE2 applicationObject;
        string server;
        string database;
        string table;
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
        public ScriptToSSGMenu(DTE2 applicationObject)
        {
            this.applicationObject = applicationObject;
            Text = "Backup to script with Sql Script Generator";
            // The child is built without any selection; its own Server, Database, Table and
            // ConnectionInfo must be set separately before it is invoked.
            AddChild(string.Empty, new ScriptToSSG(applicationObject, "Insert Only"));
        }

        protected override void Invoke()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override object Clone()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
