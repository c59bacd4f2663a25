// Stands in for the app's servers: dotnet run --project stubs/Server -- stubs/Server/sample.json
using Valdara.Server;

using var server = StubServer.Start(File.ReadAllText(args[0]));
Console.WriteLine("stub server: https://127.0.0.1:443, chat 127.0.0.1:8601 (Ctrl+C stops)");
server.WaitForShutdown();
