// Stand-in for the IXVIRO technician web portal pages the app's WebView opens: the login page, log out, and the work-orders page (also after a status update) with its hidden tracking fields.
using System.Net;
using System.Security.Cryptography;

namespace IxviroApi;

public static class PortalPages
{
    private const string Cookie = "ixviro_portal";

    // The app calls setDevice({ Model, Manufacturer, ... }) once the work-orders page has loaded.
    private const string SetDeviceScript =
        "<script>function setDevice(d) { document.getElementById('device').textContent = JSON.stringify(d); return 'ok'; }</script>";

    public static void MapPortalPages(this WebApplication app)
    {
        app.MapGet("/identity/account/login", () => LoginPage(null));

        app.MapPost("/identity/account/login", async (HttpContext ctx, Store store) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            string user = form["Input.UserName"].ToString(), company = form["Input.Company"].ToString();
            lock (store.Lock)
            {
                var u = store.FindUser(user);
                if (u is null || u.Password != form["Input.Password"].ToString()
                    || !u.Companies.Contains(company, StringComparer.OrdinalIgnoreCase))
                    return LoginPage("Invalid user name, password or company.");
                var session = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                store.PortalSessions[session] = (u.Id, store.FindCompany(company)!.Code);
                ctx.Response.Cookies.Append(Cookie, session, new CookieOptions { HttpOnly = true });
            }
            return Results.Redirect("/technicians/getworkorders");
        });

        app.MapPost("/identity/account/logout", (HttpContext ctx, Store store) =>
        {
            lock (store.Lock)
                if (ctx.Request.Cookies[Cookie] is { } s)
                    store.PortalSessions.Remove(s);
            ctx.Response.Cookies.Delete(Cookie);
            return Results.Redirect("/identity/account/login");
        });

        app.MapGet("/technicians/getworkorders", (HttpContext ctx, Store store) => WorkOrders(ctx, store, null));

        // Sets one of the technician's events (by its number) to a status code, then shows the
        // work orders again at this address.
        app.MapPost("/technicians/updateworkorderstatus", async (HttpContext ctx, Store store) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            return WorkOrders(ctx, store, (form["ServiceEventNumber"].ToString(), form["StatusTypeCode"].ToString()));
        });
    }

    // TrackLocation is "True" while one of the technician's events in the signed-in company is en
    // route (status 4); EnRouteServiceEventId and EnRouteTechnicianId then name that event and the
    // technician.
    private static IResult WorkOrders(HttpContext ctx, Store store, (string Number, string Code)? update)
    {
        lock (store.Lock)
        {
            if (ctx.Request.Cookies[Cookie] is not { } s || !store.PortalSessions.TryGetValue(s, out var session)
                || store.FindUser(session.UserId) is not { } u)
                return Results.Redirect("/identity/account/login");
            var events = store.Data.ServiceEvents.Where(e => e.TechnicianNumber == u.EmployeeNumber
                && string.Equals(e.CompanyCode, session.CompanyCode, StringComparison.OrdinalIgnoreCase)).ToList();
            var message = "";
            if (update is var (number, code))
            {
                if (events.FirstOrDefault(e => e.ServiceEventNumber.ToString() == number) is not { } changed
                    || !store.Data.StatusTypes.TryGetValue(code, out var name))
                    message = $"No event {number} or no status {code}.";
                else
                {
                    (changed.StatusTypeCode, changed.StatusTypeName) = (code, name);
                    changed.StatusUpdateDate = changed.UpdateDate = DateTimeOffset.UtcNow;
                    message = $"Event {number} is now {name}.";
                }
            }
            var enRoute = events.FirstOrDefault(e => e.StatusTypeCode == "4");
            var rows = string.Concat(events.Select(e =>
                $"<tr><td>{e.ServiceEventNumber}</td><td>{H(e.CustomerProfile?.Name)}</td><td>{H(e.StatusTypeName)}</td></tr>"));
            return Html($"""
                <h1>Work orders: {H(u.FullName)} ({H(session.CompanyCode)})</h1>
                <p>{H(message)}</p>
                <input type="hidden" id="currentStatus" value="{H((enRoute ?? events.FirstOrDefault())?.StatusTypeCode)}" />
                <input type="hidden" id="TrackLocation" value="{(enRoute is null ? "False" : "True")}" />
                <input type="hidden" id="EnRouteServiceEventId" value="{enRoute?.ServiceEventId}" />
                <input type="hidden" id="EnRouteTechnicianId" value="{(enRoute is null ? "" : u.Id)}" />
                <table><tr><th>Event</th><th>Customer</th><th>Status</th></tr>{rows}</table>
                <form method="post" action="/technicians/updateworkorderstatus">
                  <input id="ServiceEventNumber" name="ServiceEventNumber" placeholder="Event" />
                  <input id="StatusTypeCode" name="StatusTypeCode" placeholder="Status code" />
                  <button type="submit">Update status</button>
                </form>
                <form method="post" action="/identity/account/logout"><button type="submit">Log out</button></form>
                <p id="device"></p>
                {SetDeviceScript}
                """);
        }
    }

    private static IResult LoginPage(string? error) => Html($"""
        <h1>IXVIRO technician sign-in</h1>
        <p style="color:red">{H(error)}</p>
        <form method="post" action="/identity/account/login">
          <input id="Input_UserName" name="Input.UserName" placeholder="User name" />
          <input id="Input_Password" name="Input.Password" type="password" placeholder="Password" />
          <input id="Input_Company" name="Input.Company" placeholder="Company" />
          <button type="submit">Log in</button>
        </form>
        """);

    private static IResult Html(string body) =>
        Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>IXVIRO</title></head><body>{body}</body></html>", "text/html");

    private static string H(string? s) => WebUtility.HtmlEncode(s ?? "");
}
