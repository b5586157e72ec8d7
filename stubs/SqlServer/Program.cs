// Stands in for SQL Server, to run and test this project here: TDS on 127.0.0.1 over one SQLite file a database.
// Arguments: port, data folder, user and password of the one login.
using System.Net;
using System.Net.Sockets;

Directory.CreateDirectory(args[1]);
TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine("Listening on 127.0.0.1," + args[0]);
while (true)
{
    SqlServerStandIn.Session session = new SqlServerStandIn.Session(listener.AcceptTcpClient().GetStream(), args[1], args[2], args[3]);
    new Thread(session.Run).Start();
}
