/*
 * STAND-IN, not the product's server: a plain replacement for another appliance's management REST
 * API (the partner node), which can't be had here. RemoteNodeClient's tests and example talk to it.
 *
 * It listens on https://127.0.0.1:PORT with a self-signed certificate made at start. That
 * certificate is trusted for the user who runs the stand-in: it is added to the user's .NET root
 * store (CurrentUser\Root) at start and removed at stop; expired ones left by a killed run are
 * removed at the next start. Clients run by the same user then verify it like any other.
 *
 * Each request is answered from the caller's folder: METHOD/route.json (query left out of the
 * lookup) answers 200 with the file's content, METHOD/route.CODE.json answers with status CODE.
 * No such file gives 404, a bearer token other than the one given gives 401. Every request is
 * written as one JSON line (method, path with query, body, authorization) to requests.log there.
 */
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace PartnerNode;

public sealed class PartnerNodeServer : IAsyncDisposable
{
    private const string CertificateSubject = "CN=partner-node stand-in";
    private static readonly JsonSerializerOptions LogOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private readonly WebApplication _app;
    private readonly X509Certificate2 _certificate;
    private readonly string _folder;
    private readonly string _token;
    private readonly object _logLock = new();

    /// <summary>host:port to put after https://.</summary>
    public string Address => new Uri(_app.Urls.First()).Authority;

    private PartnerNodeServer(string folder, string token, int port)
    {
        _folder = Path.GetFullPath(folder);
        _token = token;
        _certificate = CreateCertificate();

        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(_certificate)));
        _app = builder.Build();
        _app.Run(AnswerAsync);
    }

    public static async Task<PartnerNodeServer> StartAsync(string folder, string token, int port = 0)
    {
        var server = new PartnerNodeServer(folder, token, port);
        server.ChangeTrust(add: true);
        await server._app.StartAsync();
        return server;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
        ChangeTrust(add: false);
    }

    private async Task AnswerAsync(HttpContext context)
    {
        var request = context.Request;
        var body = await new StreamReader(request.Body).ReadToEndAsync();
        var authorization = request.Headers.Authorization.ToString();
        var line = JsonSerializer.Serialize(new
        {
            method = request.Method,
            path = request.Path.Value + request.QueryString.Value,
            body,
            authorization,
        }, LogOptions);
        lock (_logLock)
        {
            File.AppendAllText(Path.Combine(_folder, "requests.log"), line + Environment.NewLine);
        }

        if (authorization != "Bearer " + _token)
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return;
        }

        var route = Path.Combine(_folder, request.Method, request.Path.Value!.Trim('/'));
        var answer = File.Exists(route + ".json")
            ? (Status: StatusCodes.Status200OK, File: route + ".json")
            : FindAnswerWithStatus(route);
        if (answer.File == null)
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }

        context.Response.StatusCode = answer.Status;
        context.Response.ContentType = "application/json";
        await context.Response.SendFileAsync(answer.File);
    }

    private static (int Status, string File) FindAnswerWithStatus(string route)
    {
        var folder = Path.GetDirectoryName(route)!;
        if (!Directory.Exists(folder))
        {
            return (0, null);
        }

        foreach (var file in Directory.GetFiles(folder, Path.GetFileName(route) + ".*.json"))
        {
            // route.CODE.json: CODE is the extension left once .json is taken off.
            var code = Path.GetExtension(Path.GetFileNameWithoutExtension(file)).TrimStart('.');
            if (int.TryParse(code, out var status))
            {
                return (status, file);
            }
        }
        return (0, null);
    }

    private static X509Certificate2 CreateCertificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest(CertificateSubject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(1));
    }

    private void ChangeTrust(bool add)
    {
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        var publicPart = X509CertificateLoader.LoadCertificate(_certificate.RawData);
        if (!add)
        {
            store.Remove(publicPart);
            return;
        }

        foreach (var earlier in store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, CertificateSubject, false))
        {
            if (earlier.NotAfter < DateTime.Now)
            {
                store.Remove(earlier);
            }
        }
        store.Add(publicPart);
    }
}
