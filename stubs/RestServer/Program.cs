// Stand-in for the records web service that CalleRex.Core's RestAdapter calls: starts the stub
// server of Server.cs. Address: --urls (http://127.0.0.1:5080 in the README); database file:
// --Database (callerex.db in the working folder when not given).
RestServer.Server.Crea(args).Run();
