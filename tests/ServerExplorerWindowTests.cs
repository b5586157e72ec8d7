using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Data.SqlClient;
using Xunit;
using ZendaVik.SqlScriptGenerator;

public class ServerExplorerWindowTests
{
    [Fact]
    public void GetConnectionStringUsesTheAuthenticationMethod()
    {
        ServerExplorerWindow explorer = new ServerExplorerWindow();
        SqlConnectionStringBuilder windows = new SqlConnectionStringBuilder(explorer.GetConnectionString("srv", "Shop"));
        Assert.Equal("srv", windows.DataSource);
        Assert.Equal("Shop", windows.InitialCatalog);
        Assert.True(windows.IntegratedSecurity);

        explorer.AauthenticationMethod = AuthenticationMethods.SqlServer;
        explorer.Username = "sa";
        explorer.Password = "secret";
        SqlConnectionStringBuilder login = new SqlConnectionStringBuilder(explorer.GetConnectionString("srv"));
        Assert.False(login.IntegratedSecurity);
        Assert.Equal("sa", login.UserID);
        Assert.Equal("secret", login.Password);
        Assert.Equal("", login.InitialCatalog);
    }
}

public class ServerExplorerJobTests : IClassFixture<SqlServerFixture>
{
    readonly SqlServerFixture sqlServer;

    public ServerExplorerJobTests(SqlServerFixture sqlServer)
    {
        this.sqlServer = sqlServer;
    }

    ServerExplorerWindow Explorer(string password)
    {
        return new ServerExplorerWindow { Servers = new[] { sqlServer.Server }, AauthenticationMethod = AuthenticationMethods.SqlServer, Username = "sa", Password = password };
    }

    [Fact]
    public void ListsTheServersDatabasesAndRaisesTheOnePicked()
    {
        sqlServer.Execute("Shop", "CREATE TABLE Customers (Id INTEGER PRIMARY KEY, Name TEXT)");
        sqlServer.Execute("Sales", "CREATE TABLE Orders (Id INTEGER)");
        ServerExplorerWindow explorer = Explorer("secret");
        explorer.Show();
        TreeNode server = Ui.Tree(explorer).Nodes.Cast<TreeNode>().Single();
        Assert.Equal(sqlServer.Server, server.Text);
        Assert.Equal(new[] { "master", "Sales", "Shop" }, server.Nodes.Cast<TreeNode>().Select(n => n.Text));
        string picked = null;
        explorer.OnDataBaseChanged += (sender, serverName, databaseName) => picked = serverName + "/" + databaseName;
        Ui.Click(explorer, sqlServer.Server, null);
        Assert.Null(picked);
        Ui.Click(explorer, sqlServer.Server, "Sales");
        Assert.Equal(sqlServer.Server + "/Sales", picked);
        explorer.Close();
    }

    [Fact]
    public void AWrongPasswordThrows()
    {
        Exception thrown = null;
        ThreadExceptionEventHandler handler = (sender, e) => thrown = e.Exception;
        Application.ThreadException += handler;
        Explorer("wrong").Show();
        Application.ThreadException -= handler;
        Assert.IsType<SqlException>(thrown);
    }
}
