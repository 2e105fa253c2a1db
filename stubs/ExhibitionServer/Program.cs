// Stand-in for the exhibition site's web server: saves and loads exhibitions,
// serves placeholder art images and the files of the web folder.

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();

string dataDir = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(Directory.GetCurrentDirectory(), "server-data"));
string webDir = Path.GetFullPath(builder.Configuration["web"] ?? Path.Combine(Directory.GetCurrentDirectory(), "web"));
string assetsDir = Path.Combine(AppContext.BaseDirectory, "assets");
Directory.CreateDirectory(dataDir);

IResult Asset(string name)
{
	name = Path.GetFileName(name);
	foreach (string ext in new[] { "", ".png", ".jpg", ".jpeg" })
	{
		string file = Path.Combine(assetsDir, name + ext);
		if (name != "" && File.Exists(file))
		{
			string type = file.EndsWith(".jpg") || file.EndsWith(".jpeg") ? "image/jpeg" : "image/png";
			return Results.File(File.ReadAllBytes(file), type);
		}
	}
	return Results.NotFound();
}

app.MapPost("/exhibition/save/{id}", async (string id, HttpRequest request) =>
{
	id = Path.GetFileName(id);
	var form = await request.ReadFormAsync();
	await File.WriteAllTextAsync(Path.Combine(dataDir, id + ".xml"), form["data"].ToString());
	var image = form.Files["image"];
	if (image != null)
	{
		using var stream = File.Create(Path.Combine(dataDir, id + ".png"));
		await image.CopyToAsync(stream);
	}
	return Results.Text("SAVED " + id);
});

app.MapGet("/exhibition/load/{id}", (string id) =>
{
	string file = Path.Combine(dataDir, Path.GetFileName(id) + ".xml");
	if (!File.Exists(file))
		return Results.Text("NOT FOUND");
	return Results.Text(File.ReadAllText(file), "text/xml");
});

app.MapGet("/getasset/ws/{name}/{w}/{h}", (string name, string w, string h) => Asset(name));

app.MapGet("/{**path}", (string path) =>
{
	path ??= "";
	string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
	if (parts.Contains(".."))
		return Results.NotFound();
	string file = Path.Combine(webDir, Path.Combine(parts));
	if (parts.Length > 0 && File.Exists(file))
		return Results.File(File.ReadAllBytes(file), "application/octet-stream");
	if (parts.Length == 1)
		return Asset(parts[0]);
	return Results.NotFound();
});

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("ExhibitionServer listening on " + string.Join(", ", app.Urls)));
app.Run();
