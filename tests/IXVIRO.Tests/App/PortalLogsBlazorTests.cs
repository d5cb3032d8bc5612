/*
 * Drives a simulated phone with text commands such as tap, type, gps and wait against a local API
 * fixture, covering portal location tracking, failed location posts, log sharing and the Blazor
 * host page. Each test starts its own phone from the shared fixture and asserts on the text that
 * each Execute call returns. The app posts to the fixture from other threads, so the fixture's
 * in-memory Store is read only while holding its Lock. Being in the "Phone" collection, these
 * tests never run in parallel with other tests of that collection.
 */
using Xunit;
using System.IO.Compression;
using IXVIRO.Mobile;
using IXVIRO.Mobile.Services;
using MauiHost;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;

namespace IXVIRO.Tests.App;

/// <summary>The portal page and GPS tracking, share logs, the Blazor host page.</summary>
[Collection("Phone")]
public sealed class PortalLogsBlazorTests(LocalApiFixture api)
{
    /// <summary>
    /// A fixed event id. It is put in the route query as text and must come back as the same Guid
    /// in the component's parameters.
    /// </summary>
    const string EnRouteEvent = "5e000000-0000-4000-8000-000000000001";

    /// <summary>
    /// Opens the portal and fills in all three credentials. It returns only the output of the final
    /// tap, so callers can assert on notifications raised during log in.
    /// </summary>
    static string PortalLogIn(PhoneHost phone, string user = "jsmith")
    {
        phone.Execute("tap Service Events Portal");
        phone.Execute($"type Input_UserName {user}");
        phone.Execute("type Input_Password Tech123!");
        phone.Execute("type Input_Company IXVIRO");
        return phone.Execute("tap Log in");
    }

    [Fact]
    public void The_portal_page_starts_tracking_for_the_en_route_event_posts_fixes_and_stops_on_the_status_change()
    {
        // The first of the returned events is the one whose number is typed at the status update
        // below, and the one tracking must tag its fixes with.
        var (user, events) = api.Technician("4");
        var phone = api.Start();
        // Logging in with this technician must start location requests, which shows up as a
        // notification in the log in tap's output and as the page's hidden TrackLocation field
        // turning true.
        Assert.Contains("[phone] notification: IXVIRO Technician Location: Start Requesting Location Changes", PortalLogIn(phone, user));
        Assert.Contains("hidden TrackLocation: \"True\"", phone.Execute("show"));

        // A fix while tracking runs. It is expected in LegacyLocations, tagged with the event's
        // id.
        phone.Execute("gps 29.4252 -98.4946");
        phone.Execute($"type ServiceEventNumber {events[0].ServiceEventNumber}");
        // Status 5 is typed before tapping Update status. The tap's output must show the tracking
        // notification removed, meaning tracking stopped.
        phone.Execute("type StatusTypeCode 5");
        Assert.Contains("[phone] notification removed: IXVIRO Technician Location", phone.Execute("tap Update status"));
        // A fix after tracking stopped. The 300 ms wait gives any post time to arrive, so the
        // DoesNotContain check below is meaningful.
        phone.Execute("gps 29.5 -98.5");
        phone.Execute("wait 300");

        lock (api.Store.Lock)
        {
            Assert.Contains(api.Store.LegacyLocations, l => l.EntityId == events[0].ServiceEventId.ToString() && l.Latitude == 29.4252 && l.Longitude == -98.4946);
            Assert.DoesNotContain(api.Store.LegacyLocations, l => l.Latitude == 29.5);
        }
    }

    [Fact]
    public void A_failed_location_post_goes_to_the_error_log()
    {
        var phone = api.Start();
        // No event id: the back end refuses the fix.
        phone.OnUi(() => { phone.App.Services.GetRequiredService<ILocationService>().Start("", "tech-7"); return 0; });

        phone.Execute("gps 30.1 -97.7");
        phone.Execute("wait 300");
        // Stopped only after the wait, so the refused post has had time to be written to the error
        // log.
        phone.OnUi(() => { phone.App.Services.GetRequiredService<ILocationService>().Stop(); return 0; });

        lock (api.Store.Lock)
            Assert.Contains(api.Store.ErrorLogs, e => e.Message!.StartsWith("Technician Location Message: FAILED to update location (tech: tech-7) - status: BadRequest"));
    }

    [Fact]
    public void Share_logs_uploads_a_zip_with_the_app_log_lines()
    {
        var phone = api.Start();
        // Logging in and out first writes navigation lines into the app log. "back" returns to the
        // page with the Share Logs button.
        PortalLogIn(phone);
        phone.Execute("tap Log out");
        phone.Execute("back");

        phone.Execute("tap Share Logs");

        // Picks the newest zip for this user in the fixture's logs folder, in case earlier runs
        // left others there.
        var zip = Directory.GetFiles(Path.Combine(api.DataFolder, "logs"), "IXVIRO_jsmith_*.zip")
            .OrderByDescending(File.GetLastWriteTimeUtc).First();
        using var archive = ZipFile.OpenRead(zip);
        // Single() requires the phone's data folder to hold exactly one app log file.
        var own = File.ReadAllText(Directory.GetFiles(phone.DataFolder, "Log-*.log", SearchOption.AllDirectories).Single());
        // An entry must be a prefix of the phone's own log, which may have grown since the zip was
        // made, and must include the navigation line written during log in.
        Assert.Contains(archive.Entries.Select(e => new StreamReader(e.Open()).ReadToEnd()), log => own.StartsWith(log)
            && log.Contains("IXVIRO.Mobile.TechnicianWebViewPage|Successfully Navigated to: https://tech.fieldservice.example/technicians/getworkorders"));
    }

    [Fact]
    public void Missing_user_or_company_stops_the_upload_with_an_alert()
    {
        var phone = api.Start();
        // With no stored user, sharing first prompts for a user id and then offers a company
        // choice. Cancelling the choice ends in an alert, and nothing is uploaded.
        Assert.Contains("[prompt] What Is Your User Id?", phone.Execute("tap Share Logs"));
        Assert.Contains("[choose] What company are you with?", phone.Execute("jsmith"));
        Assert.Contains("[alert] User Information Error", phone.Execute("Cancel"));
    }

    [Fact]
    public void The_blazor_host_page_applies_its_title_and_component_from_the_route_query()
    {
        var phone = api.Start();
        phone.LogIn("jsmith", "Tech123!");
        phone.Execute("tap Log Out");

        // Navigates through Shell with a query string. "%20" must arrive as a space in the page
        // title.
        phone.OnUi(() => Shell.Current.GoToAsync($"BlazorHost?title=Repair%20notes&component=LayoutView&serviceEventId={EnRouteEvent}"));
        // Waits until the UI is idle, so the page has applied its query attributes before it is
        // inspected.
        phone.WaitIdle();

        var page = Assert.IsType<BlazorHostPage>(phone.CurrentPage);
        var root = phone.OnUi(() => Assert.Single(page.FindByName<BlazorWebView>("BlazorWebView").RootComponents));
        Assert.Equal("Repair notes", phone.OnUi(() => page.Title));
        Assert.Equal(typeof(LayoutView), root.ComponentType);
        // The event id is handed to the component as a Guid, not as the query's string.
        Assert.Equal(Guid.Parse(EnRouteEvent), root.Parameters!["serviceEventId"]);

        // Called directly on the UI thread. An unknown component name must leave the web view with
        // no root component at all.
        phone.OnUi(() => { page.ApplyQueryAttributes(new Dictionary<string, object> { ["title"] = "x", ["component"] = "NoSuchComponent" }); return 0; });
        Assert.Empty(phone.OnUi(() => page.FindByName<BlazorWebView>("BlazorWebView").RootComponents));
    }
}
