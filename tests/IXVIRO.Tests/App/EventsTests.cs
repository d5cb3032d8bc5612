/*
 * Phone-level tests that drive the app through a PhoneHost against a local API fixture, covering
 * the technician's event list, quick status updates, event detail navigation, customer notes and
 * the alert when the list call fails. OwnTechnician gives each test its own technician and freshly
 * numbered copies of the first seeded event, added to the fixture store under its lock, so tests
 * in the shared "Phone" collection do not see or move each other's events. A test logs in through
 * EventsOf, acts with text commands such as "tap" and "item", and asserts on the text "show"
 * returns or on the store records themselves, whose fields the app's calls change.
 */
using Xunit;
using System.Text.Json;
using IxviroApi;
using MauiHost;
using IXVIRO.Mobile.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace IXVIRO.Tests.App;

static class OwnTechnician
{
    /// <summary>
    /// Shared by every test and raised with Interlocked.Increment, so concurrent callers each get a
    /// distinct n for user names, employee numbers and event numbers.
    /// </summary>
    static int _next;

    /// <summary>
    /// A technician of the test's own (password Tech123!, company IXVIRO) with fresh copies of the
    /// seeded event 240101 (two problems) at the given statuses, so no other test moves them.
    /// </summary>
    public static (string User, List<ServiceEventRecord> Events) Technician(this LocalApiFixture api, params string[] statuses)
    {
        // Seed reads and deserializes seed.json on every call, so each copied user and event is a
        // separate object and editing it leaves the store's seeded records as they were.
        static SeedData Seed() => JsonSerializer.Deserialize<SeedData>(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(Store).Assembly.Location)!, "seed.json")), Store.Json)!;
        var n = Interlocked.Increment(ref _next);
        // The seeded user is the template; with n = 3 it becomes own3 with employee number 7003,
        // the number each copied event then takes as its TechnicianNumber.
        var user = Seed().Users.Single(u => u.UserName == "jsmith");
        (user.Id, user.UserName, user.EmployeeNumber) = (Guid.NewGuid(), $"own{n}", $"7{n:000}");
        // Event i gets number 700000 + n * 10 + i, so n = 3 with two statuses gives 700030 and
        // 700031; up to ten statuses keep one technician's numbers clear of the next.
        var events = statuses.Select((status, i) =>
        {
            var e = Seed().ServiceEvents[0];
            (e.ServiceEventId, e.ServiceEventNumber, e.TechnicianNumber) = (Guid.NewGuid(), 700000 + n * 10 + i, user.EmployeeNumber);
            (e.StatusTypeCode, e.StatusTypeName) = (status, api.Store.Data.StatusTypes[status]);
            // Each problem gets a new Id and points at its copied event, so no copy shares problem
            // identities with the seeded event.
            foreach (var p in e.Problems!)
                (p.Id, p.ServiceEventId) = (Guid.NewGuid(), e.ServiceEventId);
            return e;
        }).ToList();
        // Additions take the store's Lock, the same lock tests hold when they read or remove
        // events.
        lock (api.Store.Lock)
        {
            api.Store.Data.Users.Add(user);
            api.Store.Data.ServiceEvents.AddRange(events);
        }
        return (user.UserName, events);
    }

    /// <summary>Logs the technician in and opens My Service Events.</summary>
    public static PhoneHost EventsOf(this LocalApiFixture api, string user)
    {
        // Logging in works with the fixed password because only Id, UserName and EmployeeNumber
        // were changed on the copied user.
        var phone = api.Start();
        phone.LogIn(user, "Tech123!");
        phone.Execute("tap Service Events");
        return phone;
    }

    /// <summary>An own event at that status, its detail page opened from My Service Events.</summary>
    public static (PhoneHost Phone, ServiceEventRecord Event) EventDetail(this LocalApiFixture api, string status)
    {
        // One event at the given status, so "item 1" opens the only entry in the list.
        var (user, events) = api.Technician(status);
        var phone = api.EventsOf(user);
        phone.Execute("item 1");
        return (phone, events[0]);
    }
}

/// <summary>My service events, the quick status update, event detail, customer details.</summary>
[Collection("Phone")]
public sealed class EventsTests(LocalApiFixture api)
{
    [Fact]
    public void The_list_shows_the_technicians_events_and_an_empty_state_without_any()
    {
        // Statuses 4 and 6 give two events; the second one's number appears as a card label while
        // the empty-state label exists but is hidden.
        var (user, events) = api.Technician("4", "6");

        var list = api.EventsOf(user).Execute("show");

        Assert.Contains("list 1: 2 item(s)", list);
        Assert.Contains($"label: Service Event #{events[1].ServiceEventNumber}", list);
        Assert.Contains("label: Location: Roadside", list);
        Assert.Contains("label: No service events assigned. (hidden)", list);

        // No statuses means a technician with no events, for whom the empty-state label is
        // visible; the appended newline lets the match end right after the label text, which rules
        // out the hidden variant.
        Assert.Contains("label: No service events assigned.\n", api.EventsOf(api.Technician().User).Execute("show") + "\n");
    }

    [Fact]
    public void Update_status_on_a_dispatched_card_moves_it_on_and_the_list_reloads()
    {
        var (user, events) = api.Technician("4");
        var phone = api.EventsOf(user);
        // The trailing newline keeps this from matching "Update Status (hidden)", so the button
        // must be visible at status 4.
        Assert.Contains("button: Update Status\n", phone.Execute("show") + "\n");

        phone.Execute("tap Update Status@1");

        // The record in the store moves from 4 to 5, and after the list reloads the button is
        // hidden at that status.
        Assert.Equal("5", events[0].StatusTypeCode);
        Assert.Contains("button: Update Status (hidden)", phone.Execute("show"));
    }

    [Fact]
    public void Event_detail_shows_the_event_and_its_status_button_moves_it_to_on_site_photo_and_repair_detail()
    {
        var (user, events) = api.Technician("4");
        var phone = api.EventsOf(user);
        phone.Execute("item 1");
        var detail = phone.Execute("show");
        Assert.Contains($"label: #{events[0].ServiceEventNumber}", detail);
        Assert.Contains("label: ETA ", detail);
        Assert.Contains("label: Location: Roadside", detail);
        Assert.Contains("label: Problem 2 of 2", detail);

        events[0].InvoiceNumber = 90017; // the office issues a work order meanwhile
        phone.Execute("tap Update to On-Site");
        detail = phone.Execute("show");
        Assert.Equal("5", events[0].StatusTypeCode);
        // The work order number set after the page opened shows up here, so the page fetched the
        // event again after the status update.
        Assert.Contains("label: WO #: 90017\n", detail);
        Assert.Contains("button: Update to In Progress\n", detail);

        phone.Execute("tap Update to In Progress");
        Assert.Equal("6", events[0].StatusTypeCode);
        // Status 6 opens the on-site photo page; going back returns to the detail page, whose
        // repair detail button opens RepairDetailPage.
        Assert.Contains("== Take On-Site Photo (OnSitePhotoPage)", phone.Execute("show"));
        phone.Execute("back");
        phone.Execute("tap Enter Repair Detail");
        Assert.Contains("== Repair Details (RepairDetailPage)", phone.Execute("show"));
    }

    [Fact]
    public void Event_detail_opens_without_a_crash_when_the_event_comes_back_empty()
    {
        // The event is removed after the list loaded, so opening it finds no event; the page must
        // still open with its status button hidden.
        var (user, events) = api.Technician("4");
        var phone = api.EventsOf(user);
        lock (api.Store.Lock)
            api.Store.Data.ServiceEvents.Remove(events[0]); // gone from the server meanwhile

        Assert.DoesNotContain("unhandled exception", phone.Execute("item 1"));
        Assert.Contains("button: Update Status (hidden)", phone.Execute("show"));
    }

    [Fact]
    public void View_detail_shows_the_customers_memo_notes_and_preferences()
    {
        // A status 2 event; the seeded customer data supplies the memo, note and preference
        // labels, so the no-notes label stays hidden.
        var (phone, _) = api.EventDetail("2");

        phone.Execute("tap View Detail");

        var page = phone.Execute("show");
        Assert.Contains("== Customer Notes (CustomerDetailsPage)", page);
        Assert.Contains("label: Acme Freight: call the fleet desk before any tire replacement.", page);
        Assert.Contains("label: Driver must stay with the vehicle.", page);
        Assert.Contains("label: PO Required", page);
        Assert.Contains("label: No notes found for customer. (hidden)", page);
    }

    [Fact]
    public void A_failing_list_call_shows_the_pages_alert()
    {
        // Logging in first and only then changing the Local address makes the list call the one
        // that fails; the settings object is changed in place through IOptions.
        var (user, _) = api.Technician("4");
        var phone = api.Start();
        phone.LogIn(user, "Tech123!");
        // The server goes out of reach: nothing listens on the discard port.
        phone.App.Services.GetRequiredService<IOptions<AppSettings>>().Value.ApiEnvironments["Local"] = "http://127.0.0.1:9/";

        Assert.Contains("[alert] Error: Failed to load events:", phone.Execute("tap Service Events"));
    }
}
