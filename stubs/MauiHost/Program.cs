// Stand-in for the phone: a console program that runs the IXVIRO app and takes a person's (or a
// piped script's) commands, one a line. Options: --data DIR, --env NAME, --api URL, --app-version V,
// --deny, --host NAME=URL (a host name the web views reach here).
using MauiHost;

var options = new HostOptions();
for (var i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--data": options.DataFolder = args[++i]; break;
        case "--env": options.Environment = args[++i]; break;
        case "--api": options.ApiUrl = args[++i]; break;
        case "--app-version": options.AppVersion = args[++i]; break;
        case "--deny": options.DenyPermissions = true; break;
        case "--host": options.Hosts[args[++i].Split('=', 2)[0]] = args[i].Split('=', 2)[1]; break;
        default:
            Console.Error.WriteLine("usage: MauiHost [--data DIR] [--env NAME] [--api URL] [--app-version V] [--deny] [--host NAME=URL]");
            return 2;
    }
}

var host = PhoneHost.Start(options);
Console.WriteLine("[phone] ready: show, tap NAME|TEXT, type NAME TEXT, pick NAME ITEM, item [L:]N, back, hold NAME MS, draw NAME x,y ..., photo PATH, gps LAT LON, deny, grant, wait MS, quit");
string? line;
while (!host.Exited && (line = Console.ReadLine()) is not null && line.Trim() != "quit")
{
    host.Execute(line);
}
return 0;
