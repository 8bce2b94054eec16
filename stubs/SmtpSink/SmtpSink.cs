// Stand-in for the mail server: a small SMTP listener on a loopback port that saves each message it
// receives as an .eml file in a folder, so OTP mails and the password PDF can be read back.
// Run: dotnet run --project stubs/SmtpSink -- [port] [folder]   (defaults: 2525 mail)
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SmtpSink;

public sealed class SmtpSinkServer : IDisposable
{
    private readonly TcpListener _listener;
    private readonly string _folder;
    private readonly CancellationTokenSource _stop = new();

    public SmtpSinkServer(int port, string folder)
    {
        _folder = folder;
        Directory.CreateDirectory(folder);
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        _ = AcceptAsync();
    }

    public static async Task Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 2525;
        string folder = args.Length > 1 ? args[1] : "mail";
        using var server = new SmtpSinkServer(port, folder);
        Console.WriteLine($"SMTP sink on 127.0.0.1:{port}, saving to {Path.GetFullPath(folder)}");
        await Task.Delay(Timeout.Infinite);
    }

    private async Task AcceptAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
            catch (Exception) { return; }
            _ = Task.Run(() => ServeAsync(client));
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using var _ = client;
        using var stream = client.GetStream();
        using var reader = new StreamReader(stream, Encoding.ASCII);
        using var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
        await writer.WriteLineAsync("220 localhost SMTP sink");
        string? line;
        while ((line = await reader.ReadLineAsync()) != null)
        {
            string verb = line.Split(' ')[0].ToUpperInvariant();
            if (verb == "QUIT")
            {
                await writer.WriteLineAsync("221 Bye");
                return;
            }
            // This stub accepts DATA even before any MAIL FROM or RCPT TO, whereas an RFC 5321
            // server replies 503 to a bad command sequence.
            if (verb == "DATA")
            {
                await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                var message = new StringBuilder();
                while ((line = await reader.ReadLineAsync()) != null && line != ".")
                {
                    message.Append(line.StartsWith("..") ? line[1..] : line).Append("\r\n");
                }
                string name = $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.eml";
                await File.WriteAllTextAsync(Path.Combine(_folder, name), message.ToString());
                await writer.WriteLineAsync("250 OK: queued");
                continue;
            }
            // This stub answers 250 to every other verb, including unknown ones, whereas an RFC
            // 5321 server answers unrecognized commands with a 500-class error.
            await writer.WriteLineAsync(verb is "HELO" or "EHLO" ? "250 localhost" : "250 OK");
        }
    }

    public void Dispose()
    {
        _stop.Cancel();
        _listener.Stop();
    }
}
