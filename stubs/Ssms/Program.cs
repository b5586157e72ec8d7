// Stands in for SQL Server Management Studio: loads the add-in, selects one Object Explorer node,
// invokes the entry that the add-in put under it, and prints the query window that the entry opened.
using System;
using System.Data;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using EnvDTE80;
using Extensibility;
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

public class Ssms : RealProxy, IRemotingTypeInfo, IScriptFactory
{
    StringBuilder queryWindow;

    public Ssms() : base(typeof(DTE2))
    {
    }

    public string TypeName { get; set; }

    public bool CanCastTo(Type fromType, object o)
    {
        return true;
    }

    // The add-in's DTE2: ActiveDocument.Object().EndPoint.CreateEditPoint().Insert(text) writes to the query window.
    public override IMessage Invoke(IMessage message)
    {
        IMethodCallMessage call = (IMethodCallMessage)message;
        if (call.MethodName == "Insert")
            queryWindow.Append(call.Args[0]);
        else if (!new[] { "get_ActiveDocument", "Object", "get_EndPoint", "CreateEditPoint" }.Contains(call.MethodName))
            throw new NotSupportedException(call.MethodName);
        return new ReturnMessage(call.MethodName == "Insert" ? null : GetTransparentProxy(), null, 0, call.LogicalCallContext, call);
    }

    public void CreateNewBlankScript(ScriptType scriptType, UIConnectionInfo connectionInfo, IDbConnection connection)
    {
        // The script type, connection info and connection are all ignored: no connected query
        // window opens as in SSMS, and later Insert calls just append to this buffer.
        queryWindow = new StringBuilder();
    }

    static void Main(string[] args)
    {
        Console.Write(Run(args) ?? "No query window was opened.\n");
    }

    // Arguments: server, user, password, database (empty for the server node) and an optional table.
    public static string Run(string[] args)
    {
        Ssms ssms = new Ssms();
        ServiceCache.ScriptFactory = ssms;
        ObjectExplorer objectExplorer = new ObjectExplorer();
        ServiceCache.ObjectExplorer = objectExplorer;
        IDTExtensibility2 addIn = (IDTExtensibility2)Activator.CreateInstance(Type.GetType("ZendaVik.SqlScriptGenerator.Management.Connect, ZendaVik.SqlScriptGenerator.Management", true));
        Array custom = new object[0];
        addIn.OnConnection(ssms.GetTransparentProxy(), ext_ConnectMode.ext_cm_AfterStartup, null, ref custom);

        string context = "Server[@Name='" + args[0] + "']";
        if (args[3].Length > 0)
            context += "/Database[@Name='" + args[3] + "']";
        if (args.Length > 4)
            context += "/Table[@Name='" + args[4] + "' and @Schema='dbo']";
        Node node = new Node { Context = context, Connection = new UIConnectionInfo { ServerName = args[0], AuthenticationType = 1, UserName = args[1], Password = args[2] } };
        objectExplorer.Select(node);
        foreach (ToolsMenuItemBase entry in node.Menu.Children)
            entry.Click();
        return ssms.queryWindow == null ? null : ssms.queryWindow.ToString();
    }
}
