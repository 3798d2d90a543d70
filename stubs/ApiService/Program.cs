// Stand-in for the integration API service that the plug-in's Monitoring tab reads: it keeps its own debug log
// in memory and answers the two requests of ApiLogsViewModel. Started with `dotnet run --project stubs/ApiService [URL]`.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;

var url = args.FirstOrDefault() ?? "http://localhost:5006";
var log = new ConcurrentQueue<MemoryLoggerRepoItem>();
var sequence_id = 0;

void Log(string message) => log.Enqueue(new MemoryLoggerRepoItem(DateTime.Now, "ApiService", "Info", message, Interlocked.Increment(ref sequence_id)));

var app = WebApplication.CreateBuilder().Build();

app.Use(async (context, next) =>
{
    await next(context);
    Log($"{context.Request.Method} {context.Request.Path} {context.Response.StatusCode}");
});

app.MapGet("/api/SystemInfo/DebugLogs", () => log.ToArray());
// The host's database is the SQLite file that SOLROVAN_DB names, as in the stand-in for the host's services.
app.MapGet("/api/SystemInfo/Digispot", () => File.Exists(Environment.GetEnvironmentVariable("SOLROVAN_DB")));

Log($"Started on {url}");
app.Run(url);

record MemoryLoggerRepoItem(DateTime TimeStamp, string LoggerName, string Level, string FormattedMessage, int SequenceID);
