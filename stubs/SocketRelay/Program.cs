// Stand-in for the socket server that display clients connect to:
// forwards every zero-terminated message from one client to all the others.

using System.Net;
using System.Net.Sockets;
using System.Text;

int port = 2229;

var clients = new List<TcpClient>();
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("SocketRelay listening on 127.0.0.1:" + port);

while (true)
{
	TcpClient client = listener.AcceptTcpClient();
	lock (clients)
		clients.Add(client);
	Console.WriteLine("client connected");
	new Thread(() => Serve(client)).Start();
}

void Serve(TcpClient client)
{
	var buffer = new List<byte>();
	var chunk = new byte[4096];
	try
	{
		NetworkStream stream = client.GetStream();
		int n;
		while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
		{
			buffer.AddRange(chunk.AsSpan(0, n).ToArray());
			int end;
			while ((end = buffer.IndexOf(0)) >= 0)
			{
				byte[] message = buffer.GetRange(0, end + 1).ToArray();
				buffer.RemoveRange(0, end + 1);
				Forward(client, message);
			}
		}
	}
	catch (Exception)
	{
	}
	Drop(client);
}

void Forward(TcpClient sender, byte[] message)
{
	Console.WriteLine("relay: " + Encoding.UTF8.GetString(message, 0, message.Length - 1));
	lock (clients)
	{
		foreach (TcpClient other in clients.ToArray())
		{
			if (other == sender)
				continue;
			try
			{
				other.GetStream().Write(message, 0, message.Length);
			}
			catch (Exception)
			{
				clients.Remove(other);
				other.Close();
			}
		}
	}
}

void Drop(TcpClient client)
{
	lock (clients)
		clients.Remove(client);
	client.Close();
	Console.WriteLine("client left");
}
