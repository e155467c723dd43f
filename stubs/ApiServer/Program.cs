// Stand-in of the remote proofreading service, for development and tests. It answers the add-in's
// requests (see TortaZa.Service) from the word table in words.json:
//   dotnet ApiServer.dll --urls http://127.0.0.1:5080 [--files FOLDER]
// The sheets it writes are kept in FOLDER, by default a temporary folder removed when it stops.
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using ApiServer;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]) && string.IsNullOrEmpty(builder.Configuration["http_ports"]))
{
    // The address of the add-in's shipped settings.
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(options =>
{
    // The add-in reads the C# property names of its models, and Chinese text unescaped.
    options.SerializerOptions.PropertyNamingPolicy = null;
    options.SerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
});
WebApplication app = builder.Build();

WordTable table = WordTable.Load(Path.Combine(AppContext.BaseDirectory, "words.json"));
ConcurrentDictionary<string, PolishTask> polishTasks = new ConcurrentDictionary<string, PolishTask>();
string filesFolder = app.Configuration["files"];
if (string.IsNullOrEmpty(filesFolder))
{
    filesFolder = Path.Combine(Path.GetTempPath(), "ApiServer", Environment.ProcessId.ToString());
    app.Lifetime.ApplicationStopped.Register(() => Directory.Delete(filesFolder, true));
}
filesFolder = Path.GetFullPath(filesFolder);
Directory.CreateDirectory(filesFolder);

app.MapPost("/api/correct", (CheckRequest request) => new
{
    code = 200,
    message = "",
    checklist = table.Find(request.Text, "correct", request.Ability),
    importantnote = table.Find(request.Text, "note", request.Ability)
});

app.MapPost("/api/phonetic", (CheckRequest request) => Checked(table.Find(request.Text, "phonetic")));

app.MapPost("/api/format", () => Checked(new List<Mistake>()));

app.MapPost("/api/formula", () => Checked(new List<Mistake>()));

app.MapPost("/api/polish", (CheckRequest request) =>
{
    string id = Guid.NewGuid().ToString("N");
    polishTasks[id] = new PolishTask { Result = table.Find(request.Text, "polish") };
    return new { code = 200, message = "", async = true, task_id = id };
});

app.MapPost("/api/polish/progress", (TaskRequest request) =>
{
    if (request.TaskId == null || !polishTasks.TryGetValue(request.TaskId, out PolishTask task))
    {
        return Results.Json(new { code = 404, message = $"没有任务 {request.TaskId}" });
    }
    lock (task)
    {
        if (!task.Done)
        {
            task.Progress += 25;
            task.Done = task.Progress >= 100;
        }
        return task.Done
            ? Results.Json(new { code = 200, message = "", progress = (int?)null, checklist = task.Result, importantnote = new List<Mistake>() })
            : Results.Json(new { code = 200, message = "", progress = (int?)task.Progress });
    }
});

app.MapPost("/api/polish/stop", (TaskRequest request) =>
{
    if (request.TaskId == null || !polishTasks.TryGetValue(request.TaskId, out PolishTask task))
    {
        return Results.Json(new { code = 404, message = $"没有任务 {request.TaskId}" });
    }
    lock (task)
    {
        task.Done = true;
    }
    return Results.Json(new { code = 200, message = "" });
});

app.MapPost("/api/errlog", (ErrLogRequest request, ILogger<Program> logger) =>
{
    string id = Guid.NewGuid().ToString("N");
    logger.LogInformation("Error log {Id}: {Message}\n{Detail}", id, request.Message, request.Detail);
    return new { code = 200, message = "", id };
});

app.MapPost("/api/excel", (ExcelRequest request, HttpRequest http) =>
{
    string id = Guid.NewGuid().ToString("N");
    string name = Path.GetFileName(request.FileName ?? "");
    if (name.Length == 0)
    {
        name = "勘误表.xlsx";
    }
    Directory.CreateDirectory(Path.Combine(filesFolder, id));
    MistakeSheet.Write(request.Items ?? new List<ExportItem>(), Path.Combine(filesFolder, id, name));
    string file = $"{http.Scheme}://{http.Host}/files/{id}/{Uri.EscapeDataString(name)}";
    return new { code = 200, message = "", data = new { file } };
});

app.MapGet("/files/{id}/{name}", (string id, string name) =>
{
    string path = Path.Combine(filesFolder, id, Path.GetFileName(name));
    if (!Guid.TryParseExact(id, "N", out _) || !File.Exists(path))
    {
        return Results.NotFound();
    }
    return Results.File(path, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", Path.GetFileName(name));
});

app.Run();

static object Checked(List<Mistake> checklist)
{
    return new { code = 200, message = "", checklist, importantnote = new List<Mistake>() };
}

namespace ApiServer
{
    public class CheckRequest
    {
        public string Text { get; set; }

        public string Ability { get; set; }
    }

    public class TaskRequest
    {
        [JsonPropertyName("task_id")]
        public string TaskId { get; set; }
    }

    public class ErrLogRequest
    {
        public string Message { get; set; }

        public string Detail { get; set; }
    }

    public class ExcelRequest
    {
        public List<ExportItem> Items { get; set; }

        [JsonPropertyName("file_name")]
        public string FileName { get; set; }
    }

    /// <summary>
    /// A polish task: its findings are made when it starts, and each progress poll moves it on
    /// by a quarter until it is done.
    /// </summary>
    public class PolishTask
    {
        public int Progress { get; set; }

        public bool Done { get; set; }

        public List<Mistake> Result { get; set; }
    }
}
