// This is the stand-in for the game's servers (log server, country lookup, cross-promotion), not the real service.
namespace StubServer;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
        using var server = new Server(port);
        using var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        server.Start();
        Console.WriteLine($"listening on http://127.0.0.1:{port}/");
        stop.Wait();
    }
}
