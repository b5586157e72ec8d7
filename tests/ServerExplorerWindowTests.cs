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
