using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZendaVik.SqlScriptGenerator;

public class ScriptJobTests : IClassFixture<SqlServerFixture>
{
    readonly SqlServerFixture sqlServer;

    public ScriptJobTests(SqlServerFixture sqlServer)
    {
        this.sqlServer = sqlServer;
    }

    [Fact]
    public void PickingADatabaseShowsTheScriptOfItsTables()
    {
        sqlServer.Execute("Shop", "CREATE TABLE Customers (Id INTEGER PRIMARY KEY, Name TEXT); INSERT INTO Customers VALUES (1, 'O''Brien'), (2, NULL); CREATE TABLE Notes (Body TEXT); INSERT INTO Notes VALUES ('hello')");
        ServerExplorerWindow explorer = Program.CreateExplorer(new[] { sqlServer.Server, "sa", "secret" });
        explorer.Show();
        Ui.AnswerOptions(true);
        Ui.Click(explorer, sqlServer.Server, "Shop");
        Form scriptWindow = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Shop");
        Assert.Equal(new[] { "USE [Shop]", "INSERT INTO [Customers] ([Id], [Name]) VALUES (1, N'O''Brien')", "INSERT INTO [Customers] ([Id], [Name]) VALUES (2, NULL)",
            "INSERT INTO [Notes] ([Body]) VALUES (N'hello')", "" }, scriptWindow.Controls[0].Text.Split('\n').Select(l => l.TrimEnd('\r')));
        scriptWindow.Close();
        explorer.Close();
    }
}

public class SqlGeneratorTests : IClassFixture<SqlServerFixture>
{
    const string Insert = "INSERT INTO [Items] ([Id], [Name], [Data], [Price]) VALUES (1, N'a', 0x0AFF, 1.5)";
    const string Update = "UPDATE [Items] SET [Name] = N'a', [Data] = 0x0AFF, [Price] = 1.5 WHERE [Id] = 1";
    readonly SqlServerFixture sqlServer;

    public SqlGeneratorTests(SqlServerFixture sqlServer)
    {
        this.sqlServer = sqlServer;
        sqlServer.Execute("Rules", "CREATE TABLE IF NOT EXISTS Items (Id INTEGER PRIMARY KEY, Name TEXT, Data BLOB, Price REAL); INSERT OR IGNORE INTO Items VALUES (1, 'a', x'0AFF', 1.5); CREATE TABLE IF NOT EXISTS Log (Message TEXT)");
    }

    string Generate(TypeOfQuery queryType, bool delete, string table)
    {
        SqlGeneratorOptions options = new SqlGeneratorOptions { QueryType = queryType, GenerateDeleteStatement = delete, Tables = new[] { table } };
        SqlGenerator generator = new SqlGenerator(sqlServer.ConnectionString("Rules"), "Rules", options);
        generator.Generate();
        return generator.Script.Replace(Environment.NewLine, "\n");
    }

    [Theory]
    [InlineData(TypeOfQuery.InsertOnly, Insert)]
    [InlineData(TypeOfQuery.InsertOnlyNewRecords, "IF NOT EXISTS (SELECT * FROM [Items] WHERE [Id] = 1) " + Insert)]
    [InlineData(TypeOfQuery.InsertOrUpdate, "IF EXISTS (SELECT * FROM [Items] WHERE [Id] = 1) " + Update + " ELSE " + Insert)]
    [InlineData(TypeOfQuery.UpdateOnly, Update)]
    public void EachQueryTypeScriptsItsStatements(TypeOfQuery queryType, string statement)
    {
        Assert.Equal("USE [Rules]\n" + statement + "\n", Generate(queryType, false, "Items"));
    }

    [Fact]
    public void TheDeleteStatementComesFirst()
    {
        Assert.Equal("USE [Rules]\nDELETE FROM [Items]\n" + Insert + "\n", Generate(TypeOfQuery.InsertOnly, true, "Items"));
    }

    [Fact]
    public void AKeyedQueryTypeRefusesATableWithoutKey()
    {
        Assert.Contains("Log", Assert.Throws<Exception>(() => Generate(TypeOfQuery.InsertOrUpdate, false, "Log")).Message);
        Assert.Equal("USE [Rules]\n", Generate(TypeOfQuery.InsertOnly, false, "Log"));
    }
}
