// STAND-IN for the EvtaVo platform: not the real server. It serves the REST calls that Xtractor's
// XtractorHttpClient makes, for one organization read from seed.json beside it, and keeps its state
// (the organization's public key, the employees, their signatures and active state) in memory only.
// Start it with: dotnet run --project stubs/evtavo -- --urls http://127.0.0.1:5080
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!;
string organizationId = (string)seed["organization_id"]!;
string accessToken = (string)seed["access_token"]!;
bool organizationActive = (bool)seed["is_active"]!;
JsonArray datasets = seed["datasets"]!.AsArray();
string? publicKeyPem = null;
var employees = new Dictionary<string, Employee>();
var gate = new object();

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

IResult Failure(int statusCode, string userError) =>
    Results.Json(new Dictionary<string, string> { ["user_error"] = userError }, statusCode: statusCode);

IResult? CheckOrganization(string? id, string? token) =>
    id != organizationId ? Failure(401, "Organization Not Found")
    : token != accessToken ? Failure(401, "Organization id or access Token is invalid")
    : !organizationActive ? Failure(401, "Organization account is deactivated")
    : null;

IResult? CheckHeaders(HttpRequest request) =>
    CheckOrganization(request.Headers["Organization-Id"], request.Headers["Access-Token"]);

async Task<JsonNode> Body(HttpRequest request) => await JsonNode.ParseAsync(request.Body) ?? new JsonObject();

bool Verify(string publicKey, string content, string signature)
{
    using var ecdsa = ECDsa.Create();
    ecdsa.ImportFromPem(publicKey);
    try
    {
        return ecdsa.VerifyData(Encoding.UTF8.GetBytes(content), Convert.FromBase64String(signature),
            HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
    }
    catch (FormatException)
    {
        return false;
    }
}

Dictionary<string, string> Signatures(JsonNode body) =>
    body["signatures"]!.AsArray().ToDictionary(s => (string)s!["dataset_id"]!, s => (string)s!["signed_data"]!);

app.MapPost("/api/v1/organizations/verify-access-token", async (HttpRequest request) =>
{
    var body = await Body(request);
    return CheckOrganization((string?)body["organization_id"], (string?)body["access_token"]) ?? Results.Ok();
});

app.MapGet("/api/v1/organizations/datasets", (HttpRequest request) =>
    CheckHeaders(request) ?? Results.Json(new { data = new { datasets } }));

app.MapGet("/api/v1/organizations/datasets/csv-template", (HttpRequest request) =>
    CheckHeaders(request) ?? Results.Text(string.Join(",", datasets.SelectMany(dataset =>
        dataset!["fields"]!.AsArray().Select(field => $"[{dataset["name"]}] {field}"))) + "\n", "text/csv"));

app.MapPost("/api/v1/organizations/publickey", async (HttpRequest request) =>
{
    if (CheckHeaders(request) is { } denied) return denied;
    var body = await Body(request);
    string publicKey = (string?)body["public_key"] ?? "";
    try
    {
        if (!Verify(publicKey, (string?)body["data"] ?? "", (string?)body["signature"] ?? ""))
            return Failure(400, "invalid public key. Unable to verify the data");
    }
    catch (Exception exception) when (exception is ArgumentException or CryptographicException)
    {
        return Failure(400, "invalid public key format");
    }
    lock (gate)
    {
        if (publicKeyPem != null) return Failure(422, "Organization public key already exists");
        publicKeyPem = publicKey;
    }
    return Results.Ok();
});

app.MapPost("/api/v1/organizations/employees", async (HttpRequest request) =>
{
    if (CheckHeaders(request) is { } denied) return denied;
    var body = await Body(request);
    string employeeId = (string?)body["emp_id"] ?? "";
    lock (gate)
    {
        if (employeeId == "" || employees.ContainsKey(employeeId)) return Failure(400, "emp_id already exists");
        employees[employeeId] = new Employee { Signatures = Signatures(body) };
    }
    return Results.Ok();
});

app.MapMethods("/api/v1/organizations/employees/{id}", new[] { "PATCH" }, async (string id, HttpRequest request) =>
{
    if (CheckHeaders(request) is { } denied) return denied;
    var body = await Body(request);
    lock (gate)
    {
        if (!employees.TryGetValue(id, out var employee)) return Failure(400, "emp_id does not exists");
        employee.Signatures = Signatures(body);
    }
    return Results.Json(new { data = new { emp_id = id } });
});

app.MapPost("/api/v1/organizations/employees/{id}/profile/{action}", async (string id, string action, HttpRequest request) =>
{
    if (CheckHeaders(request) is { } denied) return denied;
    JsonNode? body = action == "email-details" ? await Body(request) : null;
    lock (gate)
    {
        employees.TryGetValue(id, out var employee);
        switch (action)
        {
            case "status":
                return employee == null
                    ? Failure(400, "emp_id does not exists")
                    : Results.Json(new { data = new { is_active = employee.IsActive, osm_status = employee.OsmStatus } });
            case "activate":
            case "deactivate":
                bool activate = action == "activate";
                if (employee == null) return Failure(400, "emp_id does not exists");
                if (employee.IsActive == activate) return Failure(400, $"Employee profile was already {action}d");
                employee.IsActive = activate;
                return Results.Ok();
            case "email-details":
                if ((string?)body!["organization_id"] != organizationId) return Failure(400, "Organization not Found");
                if (publicKeyPem == null) return Failure(400, "Organization public key not found");
                if (employee == null) return Failure(400, "Employee Account not found");
                if (!employee.IsActive) return Failure(400, "Your profile is deactivated");
                var primary = datasets.First(dataset => (string?)dataset!["name"] == "Primary")!;
                var sent = body["primary_dataset"]!.AsObject();
                string content = string.Join("|", primary["fields"]!.AsArray().Select(field => (string?)sent[(string)field!]));
                if (!employee.Signatures.TryGetValue((string)primary["public_id"]!, out var signature)
                    || !Verify(publicKeyPem, content, signature))
                    return Failure(400, "Signature does not match");
                employee.OsmStatus = "mailed";
                Console.WriteLine($"MAIL to {sent["Personal Email"]}: {sent["Full Name"]}, your EvtaVo profile " +
                                  $"for {sent["Corporate Email"]} ({id}) is ready.");
                return Results.Ok();
            default:
                return Results.NotFound();
        }
    }
});

app.Run();

class Employee
{
    public Dictionary<string, string> Signatures { get; set; } = new();
    public bool IsActive { get; set; } = true;
    public string OsmStatus { get; set; } = "created";
}
