/*
 * Runs a server process on a free loopback port with its data in a random temporary folder, seeds
 * the Shop and Rules databases, and hands out connection strings to them. The constructor waits
 * for the process's first output line before it connects. Dispose kills the process and waits for
 * it to exit before deleting the folder.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// The SQL Server stand-in, started on a free port over a temporary folder, with the login sa/secret,
/// the database Shop for the jobs and Rules for the generator's rules.
/// </summary>
public sealed class SqlServerFixture : IDisposable
{
    public readonly string Server;
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly Process process;

    public SqlServerFixture()
    {
        // Binding to port 0 makes the OS choose a free port. The listener is stopped so the server
        // process can bind that port itself.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = "127.0.0.1," + port;
        string standIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll");
        process = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" {1} \"{2}\" sa secret", standIn, port, folder)) { UseShellExecute = false, RedirectStandardOutput = true });
        // This blocks until the process writes its first line. Only then are connections
        // attempted.
        process.StandardOutput.ReadLine();
        // Shop gets a keyed Customers table, with an escaped apostrophe and a NULL name, and a
        // keyless Notes table. Rules gets the Items row the generator tests expect and an empty
        // keyless Log table.
        Execute("Shop", "CREATE TABLE Customers (Id INTEGER PRIMARY KEY, Name TEXT); INSERT INTO Customers VALUES (1, 'O''Brien'), (2, NULL); CREATE TABLE Notes (Body TEXT); INSERT INTO Notes VALUES ('hi')");
        Execute("Rules", "CREATE TABLE Items (Id INTEGER PRIMARY KEY, Name TEXT, Data BLOB, Price REAL); INSERT INTO Items VALUES (1, 'a', x'0AFF', 1.5); CREATE TABLE Log (Message TEXT)");
    }

    public string ConnectionString(string database)
    {
        return new SqlConnectionStringBuilder { DataSource = Server, InitialCatalog = database, UserID = "sa", Password = "secret" }.ConnectionString;
    }

    void Execute(string database, string sql)
    {
        // Each call opens its own connection and disposes it afterwards.
        using (SqlConnection connection = new SqlConnection(ConnectionString(database)))
        {
            connection.Open();
            new SqlCommand(sql, connection).ExecuteNonQuery();
        }
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        Directory.Delete(folder, true);
    }
}
