// A stand-in for the sc.chinaz.com site, for runs and tests on a machine without it: it serves
// the files under site/ by request path, whatever the host, so the program reaches it as its
// HTTP proxy. It binds the address given by --urls (127.0.0.1 only).
using Microsoft.Extensions.FileProviders;

var app = WebApplication.Create(args);
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "site")),
    ServeUnknownFileTypes = true
});
app.Run();
