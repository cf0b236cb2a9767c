// Stand-in part for the shop's Eve SQL Server: a proxy on 127.0.0.1 that passes PostgreSQL's wire
// protocol through to the stand-in cluster's unix socket, so that SERVER=localhost works for
// psqlODBC. It turns the two T-SQL forms Eve's code uses into PostgreSQL in the query text of
// Query and Parse messages: CONVERT(datetime, x, 120) becomes a timestamp cast of x, and TOP(n)
// becomes LIMIT n. An SSL or GSS request is answered with 'N'.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

static class EveProxy
{
    static async Task Main(string[] args)
    {
        int port = int.Parse(args[0]);
        string socketPath = args[1];
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"Eve proxy on 127.0.0.1:{port} -> {socketPath}");
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client, socketPath));
        }
    }

    static async Task Serve(TcpClient client, string socketPath)
    {
        using (client)
        using (Socket server = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
        {
            try
            {
                await server.ConnectAsync(new UnixDomainSocketEndPoint(socketPath));
                NetworkStream fromClient = client.GetStream();
                NetworkStream toServer = new NetworkStream(server);
                Task back = toServer.CopyToAsync(fromClient);
                await ForwardStartup(fromClient, toServer);
                Task forth = ForwardMessages(fromClient, toServer);
                await Task.WhenAny(back, forth);
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is EndOfStreamException)
            {
            }
        }
    }

    /// <summary>Answers SSL/GSS encryption requests with 'N' and passes the startup message on.</summary>
    static async Task ForwardStartup(Stream client, Stream server)
    {
        while (true)
        {
            byte[] length = await ReadExactly(client, 4);
            byte[] body = await ReadExactly(client, BinaryPrimitives.ReadInt32BigEndian(length) - 4);
            int code = BinaryPrimitives.ReadInt32BigEndian(body);
            if (code == 80877103 || code == 80877104)
            {
                await client.WriteAsync(new[] { (byte)'N' });
                continue;
            }
            await server.WriteAsync(length);
            await server.WriteAsync(body);
            return;
        }
    }

    static async Task ForwardMessages(Stream client, Stream server)
    {
        while (true)
        {
            byte[] head = await ReadExactly(client, 5);
            byte[] body = await ReadExactly(client, BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(1)) - 4);
            if (head[0] == 'Q')
            {
                body = Encode(Rewrite(Decode(body, 0, out _)));
            }
            else if (head[0] == 'P')
            {
                // Parse: statement name, query text, then the parameter types.
                string name = Decode(body, 0, out int next);
                string query = Decode(body, next, out int rest);
                byte[] nameBytes = Encode(name), queryBytes = Encode(Rewrite(query));
                byte[] rebuilt = new byte[nameBytes.Length + queryBytes.Length + body.Length - rest];
                nameBytes.CopyTo(rebuilt, 0);
                queryBytes.CopyTo(rebuilt, nameBytes.Length);
                Array.Copy(body, rest, rebuilt, nameBytes.Length + queryBytes.Length, body.Length - rest);
                body = rebuilt;
            }
            BinaryPrimitives.WriteInt32BigEndian(head.AsSpan(1), body.Length + 4);
            await server.WriteAsync(head);
            await server.WriteAsync(body);
        }
    }

    static string Rewrite(string sql)
    {
        sql = Regex.Replace(sql, @"CONVERT\s*\(\s*datetime\s*,\s*(.+?)\s*,\s*120\s*\)", "CAST($1 AS timestamp)", RegexOptions.IgnoreCase);
        Match top = Regex.Match(sql, @"\bTOP\s*\(\s*([^)]+?)\s*\)", RegexOptions.IgnoreCase);
        if (top.Success)
        {
            sql = sql.Remove(top.Index, top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[1].Value;
        }
        return sql;
    }

    static string Decode(byte[] buffer, int start, out int next)
    {
        int end = Array.IndexOf(buffer, (byte)0, start);
        next = end + 1;
        return Encoding.UTF8.GetString(buffer, start, end - start);
    }

    static byte[] Encode(string text)
    {
        return Encoding.UTF8.GetBytes(text + "\0");
    }

    static async Task<byte[]> ReadExactly(Stream stream, int count)
    {
        byte[] buffer = new byte[count];
        await stream.ReadExactlyAsync(buffer);
        return buffer;
    }
}
