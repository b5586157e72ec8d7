// Stands in for SQL Server Management Studio: the Object Explorer, menu and script factory types that the add-in calls.
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace Microsoft.SqlServer.Management.UI.VSIntegration
{
    public static class ServiceCache
    {
        public static IObjectExplorerService ObjectExplorer;
        public static IScriptFactory ScriptFactory { get; set; }

        public static IObjectExplorerService GetObjectExplorer()
        {
            return ObjectExplorer;
        }
    }
}

namespace Microsoft.SqlServer.Management.UI.VSIntegration.Editors
{
    public enum ScriptType { Sql }

    public interface IScriptFactory
    {
        void CreateNewBlankScript(ScriptType scriptType, UIConnectionInfo connectionInfo, IDbConnection connection);
    }
}

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    public delegate void NodesChangedEventHandler(object sender, NodesChangedEventArgs args);

    public class NodesChangedEventArgs : EventArgs { }

    public interface IMenuHandler { }

    public interface INodeInformation
    {
        string Context { get; }
        UIConnectionInfo Connection { get; }
        object GetService(Type serviceType);
    }

    public interface IObjectExplorerEventProvider
    {
        event NodesChangedEventHandler SelectionChanged;
    }

    public interface IObjectExplorerService
    {
        object GetService(Type serviceType);
        void GetSelectedNodes(out int count, out INodeInformation[] nodes);
    }

    public class ObjectExplorer : IObjectExplorerService, IObjectExplorerEventProvider
    {
        INodeInformation[] selected = new INodeInformation[0];
        public event NodesChangedEventHandler SelectionChanged;

        public object GetService(Type serviceType)
        {
            // Whatever type is asked for, this explorer is returned, whereas SSMS returns the
            // service of the type asked for.
            return this;
        }

        public void GetSelectedNodes(out int count, out INodeInformation[] nodes)
        {
            nodes = selected;
            count = nodes.Length;
        }

        public void Select(INodeInformation node)
        {
            selected = new[] { node };
            SelectionChanged(this, new NodesChangedEventArgs());
        }
    }

    public class Node : INodeInformation
    {
        public HierarchyObject Menu = new HierarchyObject();
        public string Context { get; set; }
        public UIConnectionInfo Connection { get; set; }

        public object GetService(Type serviceType)
        {
            return Menu;
        }
    }

    public class HierarchyObject : IMenuHandler
    {
        public List<ToolsMenuItemBase> Children = new List<ToolsMenuItemBase>();

        public void AddChild(string key, ToolsMenuItemBase item)
        {
            // The key is ignored and every item is appended to Children in order, unlike SSMS,
            // which files the child under that key.
            Children.Add(item);
        }
    }

    public abstract class ToolsMenuItemBase : HierarchyObject
    {
        public string Text { get; set; }

        protected abstract void Invoke();

        public abstract object Clone();

        public void Click()
        {
            Invoke();
        }
    }
}
