// Stand-in for the restaurant's back-office server, which can't be had here. It serves, over https
// only, the REST calls that IikoApiClient makes, from its own data file (data.json: users and
// accounts) and the production documents sent to it while it runs.
// Start: dotnet bin/IikoServer.dll https://localhost:8443/
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Xml;
using System.Xml.Linq;

if (args.Length != 1 || !args[0].StartsWith("https://"))
{
    Console.Error.WriteLine("usage: IikoServer https://localhost:PORT/");
    return 1;
}

var folder = AppContext.BaseDirectory;
var data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(Path.Combine(folder, "data.json")), JsonSerializerOptions.Web)!;
var stores = data.Accounts.Where(a => a.Type == "INVENTORY_ASSETS").Select(a => a.Id).ToHashSet();
var sessions = new ConcurrentDictionary<string, string>();
var documents = new List<ProductionDocument>();

var builder = WebApplication.CreateBuilder();
var certificate = LoadOrCreateCertificate(folder);
builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = certificate));
var app = builder.Build();

// Every call but the login needs a live session key, from the cookie "key" or the query.
app.Use(async (context, next) =>
{
    string? cookieKey = context.Request.Cookies["key"], queryKey = context.Request.Query["key"];
    if (context.Request.Path == "/resto/api/auth" || new[] { cookieKey, queryKey }.Any(k => k != null && sessions.ContainsKey(k)))
    {
        await next();
        return;
    }
    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
    await context.Response.WriteAsync("Session key is missing or expired");
});

app.MapGet("/resto/api/auth", (string login, string pass) =>
{
    if (!data.Users.Any(u => u.Login == login && u.Pass == pass))
    {
        return Results.Text("Wrong login or password", statusCode: StatusCodes.Status401Unauthorized);
    }
    var key = Guid.NewGuid().ToString();
    sessions[key] = login;
    return Results.Text(key);
});

app.MapGet("/resto/api/logout", (string key) => sessions.TryRemove(key, out _)
    ? Results.Ok()
    : Results.Text("Unknown session key", statusCode: StatusCodes.Status401Unauthorized));

// Only rootType Account yields entities here; any other root type gets an empty list, where the
// back-office server returns the entities of that type.
app.MapGet("/resto/api/v2/entities/list", (string rootType) =>
    Results.Json(rootType == "Account" ? data.Accounts : new List<Account>()));

app.MapPost("/resto/api/documents/import/productionDocument", async (HttpRequest request) =>
{
    var xml = await XElement.LoadAsync(request.Body, LoadOptions.None, default);
    var items = xml.Element("items")?.Elements("item")
        .Select(i => new DocumentItem((string)i.Element("product")!, decimal.Parse((string)i.Element("amount")!, CultureInfo.InvariantCulture)))
        .ToList() ?? new List<DocumentItem>();
    var storeFrom = (string?)xml.Element("storeFrom");
    var storeTo = (string?)xml.Element("storeTo");
    string? number = null;
    var valid = storeFrom != null && storeTo != null && stores.Contains(storeFrom) && stores.Contains(storeTo) && items.Any(i => i.Amount > 0);
    if (valid)
    {
        lock (documents)
        {
            number = (documents.Count + 1).ToString(CultureInfo.InvariantCulture);
            documents.Add(new ProductionDocument(number, Guid.NewGuid().ToString(),
                XmlConvert.ToDateTimeOffset((string)xml.Element("dateIncoming")!).DateTime,
                storeFrom!, storeTo!, (string?)xml.Element("comment"), items));
        }
    }
    var result = new XElement("documentValidationResult",
        new XElement("valid", valid),
        new XElement("warning", false),
        number == null ? null : new XElement("documentNumber", number));
    return Results.Content(result.ToString(), "application/xml");
});

// Only production documents sent to this process since it started are reported, and filters beyond
// the two dates and documentType are ignored, unlike the back-office server's full store
// operations report.
app.MapGet("/resto/api/reports/storeOperations", (string dateFrom, string dateTo, string documentType) =>
{
    var from = DateTime.ParseExact(dateFrom, "dd.MM.yyyy", CultureInfo.InvariantCulture);
    var to = DateTime.ParseExact(dateTo, "dd.MM.yyyy", CultureInfo.InvariantCulture);
    List<ProductionDocument> found;
    lock (documents)
    {
        found = documents.Where(d => documentType == "PRODUCTION_DOCUMENT" && d.DateIncoming.Date >= from && d.DateIncoming.Date <= to).ToList();
    }
    var report = new XElement("storeReportItemDtoes",
        from d in found
        from i in d.Items
        select new XElement("storeReportItemDto",
            new XElement("amount", i.Amount),
            new XElement("date", d.DateIncoming.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)),
            new XElement("incoming", true),
            new XElement("documentType", "PRODUCTION_DOCUMENT"),
            new XElement("documentId", d.Id),
            new XElement("documentNum", d.Number),
            new XElement("primaryStore", d.StoreTo),
            new XElement("secondaryAccount", d.StoreFrom),
            new XElement("product", i.Product),
            new XElement("documentComment", d.Comment)));
    return Results.Content(report.ToString(), "application/xml");
});

app.Run(args[0]);
return 0;

// The certificate for localhost is made once and kept beside the server as cert.pfx; its public
// part, cert.pem, is what `cert-sync --user cert.pem` takes so that Mono's clients trust it. Each
// has a subject of its own, as Mono's store files a certificate under its subject's hash.
static X509Certificate2 LoadOrCreateCertificate(string folder)
{
    var pfx = Path.Combine(folder, "cert.pfx");
    if (!File.Exists(pfx))
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest($"CN=localhost, O={Guid.NewGuid()}", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        using var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
        File.WriteAllBytes(pfx, created.Export(X509ContentType.Pfx));
        File.WriteAllText(Path.Combine(folder, "cert.pem"), created.ExportCertificatePem());
    }
    return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
}

record ServerData(List<User> Users, List<Account> Accounts);
record User(string Login, string Pass);
record Account(string Id, string Name, string Type);
record DocumentItem(string Product, decimal Amount);
record ProductionDocument(string Number, string Id, DateTime DateIncoming, string StoreFrom, string StoreTo, string? Comment, List<DocumentItem> Items);
