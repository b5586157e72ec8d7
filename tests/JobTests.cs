/*
 * Runs the explorer front end and the add-in against the server that SqlServerFixture provides.
 * The tests check connection strings, the database list, a failed login and the exact script text.
 * All tests in the class share one fixture instance. They run one at a time because they use
 * process-wide state: Application.ThreadException, Application.OpenForms and the static
 * ServiceCache.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZendaVik.SqlScriptGenerator;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests : IClassFixture<SqlServerFixture>
{
    /// <summary>
    /// Expected rows as Literal writes them: the quote in O'Brien is doubled and the missing name
    /// is NULL. Each line ends in \n once the tests normalise line breaks.
    /// </summary>
    const string Customers = "INSERT INTO [Customers] ([Id], [Name]) VALUES (1, N'O''Brien')\nINSERT INTO [Customers] ([Id], [Name]) VALUES (2, NULL)\n";
    const string Notes = "INSERT INTO [Notes] ([Body]) VALUES (N'hi')\n";
    readonly SqlServerFixture sqlServer;

    public JobTests(SqlServerFixture sqlServer)
    {
        this.sqlServer = sqlServer;
    }

    [Fact]
    public void GetConnectionStringUsesTheAuthenticationMethod()
    {
        ServerExplorerWindow explorer = new ServerExplorerWindow();
        SqlConnectionStringBuilder windows = new SqlConnectionStringBuilder(explorer.GetConnectionString("srv", "Shop"));
        // A new explorer defaults to Windows authentication.
        Assert.Equal(new object[] { "srv", "Shop", true }, new object[] { windows.DataSource, windows.InitialCatalog, windows.IntegratedSecurity });
        explorer.AuthenticationMethod = AuthenticationMethods.SqlServer;
        explorer.Username = "sa";
        explorer.Password = "secret";
        SqlConnectionStringBuilder login = new SqlConnectionStringBuilder(explorer.GetConnectionString("srv"));
        Assert.Equal(new object[] { "srv", "", false, "sa", "secret" }, new object[] { login.DataSource, login.InitialCatalog, login.IntegratedSecurity, login.UserID, login.Password });
    }

    [Fact]
    public void TheExplorerListsTheDatabasesAndRaisesTheOnePicked()
    {
        ServerExplorerWindow explorer = new ServerExplorerWindow { Servers = new[] { sqlServer.Server }, AuthenticationMethod = AuthenticationMethods.SqlServer, Username = "sa", Password = "secret" };
        explorer.Show();
        TreeNode server = Ui.Tree(explorer).Nodes.Cast<TreeNode>().Single();
        Assert.Equal(sqlServer.Server, server.Text);
        Assert.Equal(new[] { "master", "Rules", "Shop" }, server.Nodes.Cast<TreeNode>().Select(n => n.Text));
        string picked = null;
        explorer.OnDataBaseChanged += (sender, serverName, databaseName) => picked = serverName + "/" + databaseName;
        Ui.Click(explorer, sqlServer.Server, null);
        // Clicking the server node itself raises no event.
        Assert.Null(picked);
        Ui.Click(explorer, sqlServer.Server, "Shop");
        Assert.Equal(sqlServer.Server + "/Shop", picked);
        explorer.Close();
    }

    [Fact]
    public void AWrongPasswordEndsInTheSqlException()
    {
        Exception thrown = null;
        ThreadExceptionEventHandler handler = (sender, e) => thrown = e.Exception;
        Application.ThreadException += handler;
        // The login error reaches Application.ThreadException instead of escaping Show. The
        // handler is removed right after, so later tests don't record into it.
        Program.CreateExplorer(new[] { sqlServer.Server, "sa", "wrong" }).Show();
        Application.ThreadException -= handler;
        Assert.Equal(18456, ((SqlException)thrown).Number);
    }

    [Fact]
    public void PickingADatabaseShowsTheScriptOfItsTables()
    {
        ServerExplorerWindow explorer = Program.CreateExplorer(new[] { sqlServer.Server, "sa", "secret" });
        explorer.Show();
        // This must come before the click, because ScriptDatabase waits in ShowDialog until the
        // options dialog closes.
        Ui.ConfirmOptions();
        Ui.Click(explorer, sqlServer.Server, "Shop");
        // ScriptDatabase titles its window with the database name.
        Form scriptWindow = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Shop");
        Assert.Equal("USE [Shop]\n" + Customers + Notes, scriptWindow.Controls[0].Text.Replace("\r\n", "\n"));
        scriptWindow.Close();
        explorer.Close();
    }

    string Ssms(string database, params string[] table)
    {
        Ui.ConfirmOptions();
        return global::Ssms.Run(new[] { sqlServer.Server, "sa", "secret", database }.Concat(table).ToArray())?.Replace("\r\n", "\n");
    }

    [Fact]
    public void TheAddInScriptsTheSelectedTableOrEveryTableOfTheSelectedDatabase()
    {
        Assert.Equal("USE [Shop]\n" + Customers, Ssms("Shop", "Customers"));
        Assert.Equal("USE [Shop]\n" + Customers + Notes, Ssms("Shop"));
        // With an empty database name the server node is selected; no query window opens, so Run
        // returns null.
        Assert.Null(Ssms(""));
    }
}
