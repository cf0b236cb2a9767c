// Stand-in for the online inspection service that BraneZaApiController calls: the endpoints the
// controller uses, with its auth (Basic of url-encoded "user:password" for the user calls, Basic
// of the API key for the rest). The state is a JSON data file named at start, read on every
// request and saved back on every change: organisations, each with its users (e-mail, password,
// API key), its inspections, and what the clients sent (customers by custid, connector settings).
//   dotnet InspectionService.dll --urls http://127.0.0.1:5080 --data state.json
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

// Every endpoint goes through WithUser or WithOrganisation, and endpoints that take a body read it
// before that call. Both helpers work under one lock: they load the data file, find the caller
// from the Basic header, answer 401 when no user or organisation matches, and write the file back
// only when the handler's second value is true. Handlers edit the loaded JSON objects in place, so
// that save carries their changes. The certificate endpoint answers with a one-page PDF that
// Certificate.Pdf assembles by hand, with cross-reference offsets measured as Latin-1 byte counts.
var app = WebApplication.CreateBuilder(args).Build();
string dataFile = app.Configuration["data"] ?? throw new ArgumentException("--data FILE is required");
object sync = new object();

JsonObject Load() => JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
void Save(JsonObject state) => File.WriteAllText(dataFile, state.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
IResult Refuse(int status, string message) => Results.Json(new { message }, statusCode: status);

string Credentials(HttpRequest request)
{
    string header = request.Headers.Authorization.ToString();
    if (!header.StartsWith("Basic ")) return null;
    try { return Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6))); }
    catch (FormatException) { return null; }
}

// The user of "user:password", each part url-encoded, and the organisation it belongs to.
(JsonObject org, JsonObject user) FindUser(JsonObject state, HttpRequest request)
{
    string[] parts = Credentials(request)?.Split(':');
    if (parts == null || parts.Length != 2) return (null, null);
    string email = WebUtility.UrlDecode(parts[0]), password = WebUtility.UrlDecode(parts[1]);
    foreach (JsonObject org in state["organisations"].AsArray())
        foreach (JsonObject user in org["users"].AsArray())
            if ((string)user["email"] == email && (string)user["password"] == password) return (org, user);
    return (null, null);
}

JsonObject FindOrganisation(JsonObject state, HttpRequest request)
{
    string key = Credentials(request);
    return state["organisations"].AsArray().Cast<JsonObject>().FirstOrDefault(org =>
        !string.IsNullOrEmpty(key) && org["users"].AsArray().Any(user => (string)user["apikey"] == key));
}

// Runs one request against the state; the state is saved when the handler reports a change.
IResult WithUser(HttpRequest request, Func<JsonObject, JsonObject, (IResult, bool)> handle)
{
    lock (sync)
    {
        JsonObject state = Load();
        var (org, user) = FindUser(state, request);
        if (user == null) return Refuse(401, "Invalid e-mail or password.");
        var (result, changed) = handle(org, user);
        if (changed) Save(state);
        return result;
    }
}

IResult WithOrganisation(HttpRequest request, Func<JsonObject, (IResult, bool)> handle)
{
    lock (sync)
    {
        JsonObject state = Load();
        JsonObject org = FindOrganisation(state, request);
        if (org == null) return Refuse(401, "Invalid API key.");
        var (result, changed) = handle(org);
        if (changed) Save(state);
        return result;
    }
}

JsonObject FindInspection(JsonObject org, string id) =>
    org["inspections"].AsArray().Cast<JsonObject>().FirstOrDefault(i => (string)i["id"] == id);

async System.Threading.Tasks.Task<string> Body(HttpRequest request) => await new StreamReader(request.Body).ReadToEndAsync();

app.MapGet("/api/v1/user/token", (HttpRequest request) =>
    WithUser(request, (org, user) => (Results.Json(new { token = Guid.NewGuid().ToString() }), false)));

app.MapGet("/api/v1/apikey", (HttpRequest request) => WithUser(request, (org, user) =>
    string.IsNullOrEmpty((string)user["apikey"])
        ? (Refuse(404, "No API key."), false)
        : (Results.Json(new { data = (string)user["apikey"] }), false)));

app.MapPut("/api/v1/apikey", (HttpRequest request) => WithUser(request, (org, user) =>
{
    user["apikey"] = Guid.NewGuid().ToString();
    return (Results.Json(new { data = (string)user["apikey"] }), true);
}));

app.MapPost("/api/v1/apikey", async (HttpRequest request) =>
{
    string key = (await Body(request)).Trim();
    return WithUser(request, (org, user) =>
    {
        user["apikey"] = key;
        return (Results.Json(new { data = key }), true);
    });
});

app.MapGet("/api/v1/organisation", (HttpRequest request) => WithOrganisation(request, org =>
    (Results.Json(new { data = new { name = (string)org["name"], country = (string)org["country"] } }), false)));

app.MapGet("/api/v1/options", (HttpRequest request) => WithOrganisation(request, org =>
    (Results.Text(new JsonObject { ["data"] = org["options"]?.DeepClone() }.ToJsonString(), "application/json"), false)));

app.MapPost("/api/v1/customers", async (HttpRequest request) =>
{
    JsonArray customers = JsonNode.Parse(await Body(request)).AsArray();
    return WithOrganisation(request, org =>
    {
        JsonObject saved = org["customers"].AsObject();
        foreach (JsonNode customer in customers)
            saved[customer["custid"].ToString()] = customer.DeepClone();
        return (Results.Json(new { info = $"{customers.Count} customers saved." }), true);
    });
});

app.MapGet("/api/v1/cylinderinspections/latest", (HttpRequest request, string datetime) => WithOrganisation(request, org =>
{
    DateTime since = DateTime.Parse(datetime);
    var latest = org["inspections"].AsArray().Where(i => DateTime.Parse((string)i["modified_at"]) > since).Select(i => i.DeepClone());
    return (Results.Text(new JsonObject { ["data"] = new JsonArray(latest.ToArray()) }.ToJsonString(), "application/json"), false);
}));

app.MapGet("/pdf/certification/{id}", (HttpRequest request, string id) => WithOrganisation(request, org =>
{
    JsonObject inspection = FindInspection(org, id);
    if (inspection == null) return (Refuse(404, "No such inspection."), false);
    return (Results.Bytes(Certificate.Pdf(org, inspection), "application/pdf"), false);
}));

foreach (string flag in new[] { "printed", "exported" })
{
    app.MapPost("/api/v1/cylinderinspection/action/" + flag, async (HttpRequest request) =>
    {
        JsonNode body = JsonNode.Parse(await Body(request));
        return WithOrganisation(request, org =>
        {
            JsonObject inspection = FindInspection(org, (string)body["id"]);
            if (inspection == null) return (Refuse(404, "No such inspection."), false);
            inspection[flag] = (bool)body[flag] ? 1 : 0;
            return (Results.Json(new { info = $"Inspection {inspection["number"]} {flag}." }), true);
        });
    });
}

app.MapPost("/api/v1/organisationconfig", async (HttpRequest request) =>
{
    JsonNode body = JsonNode.Parse(await Body(request));
    return WithOrganisation(request, org =>
    {
        org["settings"] = (string)body["connector.settings"];
        return (Results.Json(new { info = "Settings saved." }), true);
    });
});

app.Run();

/// <summary>A one-page certificate PDF written from the inspection's fields.</summary>
static class Certificate
{
    public static byte[] Pdf(JsonObject org, JsonObject inspection)
    {
        string Field(string name) => inspection[name]?.ToString() ?? "";
        string result = Field("approved") == "1" ? "PASSED" : "FAILED";
        string[] lines =
        {
            $"{org["name"]} - Cylinder Inspection Certificate {Field("number")}",
            $"{Field("title")}: {result}",
            $"Date: {Field("date")}   Next: {Field("date_next")}",
            $"Customer: {inspection["customer"]?["firstname"]} {inspection["customer"]?["lastname"]}{Field("customer_name")}",
            $"Cylinder: {Field("cylinder_manufacturer_short_name")} {Field("cylinder_serial_number")}",
        };
        StringBuilder text = new StringBuilder("BT /F1 12 Tf 72 770 Td 16 TL");
        foreach (string line in lines)
            text.Append(" (").Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
        text.Append(" ET");
        string[] objects =
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {Encoding.Latin1.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        };
        StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
        StringBuilder xref = new StringBuilder($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        for (int i = 0; i < objects.Length; i++)
        {
            xref.Append($"{Encoding.Latin1.GetByteCount(pdf.ToString()):D10} 00000 n \n");
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        int start = Encoding.Latin1.GetByteCount(pdf.ToString());
        pdf.Append(xref).Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{start}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }
}
