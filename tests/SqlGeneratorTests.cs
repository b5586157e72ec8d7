/*
 * Checks the SQL script generator against the fixture's Rules database, one test per behaviour.
 * Each test builds options for a single table, runs Generate and compares the resulting Script
 * text. Insert and Update hold the one Items row as the generator should script it, and the theory
 * combines them into the expected statement for each query type.
 */
using System;
using Xunit;
using ZendaVik.SqlScriptGenerator;

public class SqlGeneratorTests : IClassFixture<SqlServerFixture>
{
    const string Insert = "INSERT INTO [Items] ([Id], [Name], [Data], [Price]) VALUES (1, N'a', 0x0AFF, 1.5)";
    const string Update = "UPDATE [Items] SET [Name] = N'a', [Data] = 0x0AFF, [Price] = 1.5 WHERE [Id] = 1";
    readonly SqlServerFixture sqlServer;

    public SqlGeneratorTests(SqlServerFixture sqlServer)
    {
        this.sqlServer = sqlServer;
    }

    string Generate(TypeOfQuery queryType, bool delete, string table)
    {
        SqlGeneratorOptions options = new SqlGeneratorOptions { QueryType = queryType, GenerateDeleteStatement = delete, Tables = new[] { table } };
        SqlGenerator generator = new SqlGenerator(sqlServer.ConnectionString("Rules"), "Rules", options);
        generator.Generate();
        // Replacing Environment.NewLine with "\n" lets the expected strings match on any platform.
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
        // With the delete option set, the DELETE line comes right after USE, so the table is
        // emptied before its rows are inserted.
        Assert.Equal("USE [Rules]\nDELETE FROM [Items]\n" + Insert + "\n", Generate(TypeOfQuery.InsertOnly, true, "Items"));
    }

    [Fact]
    public void AKeyedQueryTypeRefusesATableWithoutKey()
    {
        // Log has no primary key, so InsertOrUpdate throws with the table name in the message.
        // InsertOnly instead gives only the USE line, because Log holds no rows.
        Assert.Contains("Log", Assert.Throws<Exception>(() => Generate(TypeOfQuery.InsertOrUpdate, false, "Log")).Message);
        Assert.Equal("USE [Rules]\n", Generate(TypeOfQuery.InsertOnly, false, "Log"));
    }
}
