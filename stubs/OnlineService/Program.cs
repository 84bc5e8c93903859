// Stand-in for the online service that the desktop program signs in to: its login page, the
// schools' SSO login pages and the school API, all computed from schools.csv beside this file.
// Listens on http://localhost:5080 unless --urls says otherwise.
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://localhost:5080");
var app = builder.Build();

var schools = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "schools.csv"))
    .Skip(1)
    .Where(line => line.Trim().Length > 0)
    .Select(line => line.Split(','))
    .Select(cells => new School(cells[0].Trim(), cells[1].Trim(), cells[2].Trim()))
    .ToList();

string SsoUrl(HttpRequest request, School school) => $"{request.Scheme}://{request.Host}/sso/{school.Id}";

string DomainOf(string? email) => email is null ? "" : email[(email.LastIndexOf('@') + 1)..];

List<School> SchoolsOf(string? email) =>
    schools.Where(s => string.Equals(s.Domain, DomainOf(email), StringComparison.OrdinalIgnoreCase)).ToList();

app.MapGet("/", () => Results.Content("<html><body><h1>Online sign in</h1></body></html>", "text/html"));

app.MapGet("/sso/{id}", (string id) =>
{
    var school = schools.FirstOrDefault(s => s.Id == id);
    return school is null
        ? Results.NotFound()
        : Results.Content($"<html><body><h1>{System.Net.WebUtility.HtmlEncode(school.Name)} sign in</h1></body></html>", "text/html");
});

app.MapGet("/api/schools", (string? email, HttpRequest request) =>
    Results.Json(SchoolsOf(email).Select(s => new { id = s.Id, name = s.Name, ssoUrl = SsoUrl(request, s) })));

app.MapGet("/api/sso/loginurl", (string? email) =>
{
    var school = SchoolsOf(email).FirstOrDefault();
    return school is null
        ? Results.Json(new { success = false, message = $"No school is registered for the domain {DomainOf(email)}." })
        : Results.Json(new { success = true, loginUrl = $"sso/{school.Id}" });
});

app.MapGet("/api/sso/validate", (string? url, HttpRequest request) =>
    Results.Json(new { valid = schools.Any(s => string.Equals(SsoUrl(request, s), url, StringComparison.OrdinalIgnoreCase)) }));

app.Run();

record School(string Id, string Name, string Domain);
