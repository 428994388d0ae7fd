// Stand-in for the live content server (slides.example) and the release feed (releases.example):
// HTTPS on 127.0.0.1:443 with the certificate that setup.sh makes (its PEM files are the two
// arguments). Slide codes come from slides.xml, the release from releases.xml.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 443,
    listen => listen.UseHttps(X509Certificate2.CreateFromPemFile(args[0], args[1]))));
var app = builder.Build();
string folder = AppContext.BaseDirectory;
XElement slides = XElement.Load(Path.Combine(folder, "slides.xml"));
XElement? Slide(string code) => slides.Elements("slide").FirstOrDefault(s => (string?)s.Attribute("code") == code);

app.MapGet("/releases.xml", () => Results.File(Path.Combine(folder, "releases.xml"), "application/xml"))
    .RequireHost("releases.example");

app.MapGet("/{code}/info", (string code) =>
    Slide(code) is XElement slide ? Results.Content(slide.ToString(), "application/xml") : Results.NotFound())
    .RequireHost("slides.example");

// The live page: get_manual_trigger names the slide's trigger function ("false" when it has
// none), which the overlay runs when the show comes back to the last slide.
app.MapGet("/{code}", (string code) =>
{
    if (Slide(code) is not XElement slide)
        return Results.NotFound();
    string trigger = (string?)slide.Attribute("trigger") ?? "";
    string labels = string.Concat(slide.Elements("label").Select(l => $"<li>{WebUtility.HtmlEncode(l.Element("value")?.Value)}</li>"));
    string page = $$"""
        <!DOCTYPE html>
        <html><head><meta charset="utf-8"><title>{{WebUtility.HtmlEncode(code)}}</title>
        <script>
        function state(text) { document.getElementById("state").textContent = text; }
        function get_manual_trigger() { return "{{(trigger == "" ? "false" : trigger)}}"; }
        function try_manual_poll_disconnect() { state("Disconnected"); }
        {{(trigger == "" ? "" : $"function {trigger}() {{ state(\"Triggered: {trigger}\"); }}")}}
        </script></head>
        <body><h1>Live content {{WebUtility.HtmlEncode(code)}}</h1><ul>{{labels}}</ul><p id="state">Live</p></body></html>
        """;
    return Results.Content(page, "text/html");
}).RequireHost("slides.example");

app.Run();
