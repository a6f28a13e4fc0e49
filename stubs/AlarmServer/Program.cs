// Stand-in for the alarm company's server: its REST api (Servicios_Torrorix) and the UDP alarm receiver that ConectorServer sends to.
// Usage: AlarmServer HOST HTTP_PORT UDP_PORT [DATA_FILE]   (run inside the alarm host: stubs/alarm-host.sh)
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

string host = args[0];
int udpPort = int.Parse(args[2]);
var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(args.Length > 3 ? args[3] : Path.Combine(AppContext.BaseDirectory, "data.json")));

Acc Find(string codigoEmpresa, string cuenta, string usuario) =>
    data.Cuentas.FirstOrDefault(c => c.Cuenta == cuenta && c.Usuario == usuario && data.Empresas.Any(e => e.Id == c.Empresa && e.Codigo == codigoEmpresa));

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://{host}:{args[1]}");
var app = builder.Build();
app.MapGet("/api/Empresas", (string codigo) =>
    data.Empresas.FirstOrDefault(e => e.Codigo == codigo) is Emp e ? Results.Ok(e) : Results.NotFound());
app.MapGet("/api/Cuentas", (HttpRequest req, string codigoEmpresa, string cuenta, string usuario) =>
{
    var c = Find(codigoEmpresa, cuenta, usuario);
    if (c == null)
        return Results.NotFound();
    if (req.Query.TryGetValue("contraseña", out var clave))
        return clave == c.Clave ? Results.Ok(data.Empresas.First(e => e.Id == c.Empresa)) : Results.Unauthorized();
    return Results.Ok(new { c.Id, c.Cuenta, c.Usuario, c.Perfil, c.Empresa, Server = host, Puerto = udpPort.ToString() });
});
app.MapGet("/api/Botones", (string codigoEmpresa, string cuenta, string usuario) =>
    Find(codigoEmpresa, cuenta, usuario) is Acc c ? Results.Ok(c.Botones) : Results.NotFound());
app.MapGet("/api/BotonesSms", (string codigoEmpresa, string cuenta, string usuario) =>
    Find(codigoEmpresa, cuenta, usuario) is Acc c ? Results.Ok(c.BotonesSms) : Results.NotFound());
app.MapGet("/api/RegistroAlarmas", (string codigoEmpresa, string cuenta, string usuario) =>
{
    if (Find(codigoEmpresa, cuenta, usuario) is not Acc c)
        return Results.NotFound();
    lock (data)
        return Results.Ok(c.Registros.ToList());
});

// "$B,CUENTA,ack,HH:mm,01,CUENTA181EVENTO00USUARIO,8,0,0,CLAVE,10,4_4.3,$E" -> the alarm named after the account's button EVENTO.
string Receive(string message)
{
    var f = message.Split(',');
    if (f.Length != 13 || f[0] != "$B" || f[12] != "$E")
        return "$B,NAK,$E";
    foreach (var c in data.Cuentas.Where(c => c.Cuenta == f[1] && c.Clave == f[9]))
    {
        string prefix = c.Cuenta + "181", suffix = "00" + c.Usuario;
        if (f[5].Length <= prefix.Length + suffix.Length || !f[5].StartsWith(prefix) || !f[5].EndsWith(suffix))
            continue;
        string evento = f[5][prefix.Length..^suffix.Length];
        var boton = c.Botones.FirstOrDefault(b => b.Codigo == evento);
        if (boton == null)
            continue;
        lock (data)
            c.Registros.Add(new Reg(data.Cuentas.SelectMany(a => a.Registros).Select(r => r.Id).DefaultIfEmpty().Max() + 1, c.Id, boton.Nombre, DateTime.Now));
        Console.WriteLine($"Alarm '{boton.Nombre}' of account {c.Cuenta}");
        return $"$B,{c.Cuenta},ACK,$E";
    }
    return $"$B,{f[1]},NAK,$E";
}

using var udp = new UdpClient(new IPEndPoint(IPAddress.Parse(host), udpPort));
_ = Task.Run(async () =>
{
    while (true)
    {
        var m = await udp.ReceiveAsync();
        await udp.SendAsync(Encoding.ASCII.GetBytes(Receive(Encoding.ASCII.GetString(m.Buffer))), m.RemoteEndPoint);
    }
});
await app.StartAsync();
Console.WriteLine($"Alarm server on http://{host}:{args[1]}/, receiver on udp {host}:{udpPort}");
await app.WaitForShutdownAsync();

record Data(List<Emp> Empresas, List<Acc> Cuentas);
record Emp(int Id, string Codigo, string Empresa, string Imagen, string Telefono);
record Acc(long Id, string Cuenta, string Usuario, string Clave, long Perfil, int Empresa, List<Boton> Botones, JsonElement BotonesSms, List<Reg> Registros);
record Boton(long Id, string Nombre, string Codigo, int Contador, string Icono);
record Reg(long Id, long Cuenta, string Alarma, DateTime Fecha);
