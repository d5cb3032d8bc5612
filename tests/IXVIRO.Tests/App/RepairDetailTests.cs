/*
 * Checks the repair detail form of an event in progress: the header fields and two problem rows
 * are filled through phone commands, Save is tapped, and the event record held by the fixture is
 * then inspected directly. The same record object is also edited by the test to send the event
 * back, and the form is reopened to check that a second save updates the first detail instead of
 * adding one.
 */
using Xunit;
using IxviroApi;
using MauiHost;

namespace IXVIRO.Tests.App;

/// <summary>Repair and problem details (RepairDetailPage) and the checklist (UpdateDetailPage).</summary>
[Collection("Phone")]
public sealed class RepairDetailTests(LocalApiFixture api)
{
    /// <summary>An own event in progress, its detail page's "Enter Repair Detail" tapped.</summary>
    (PhoneHost Phone, ServiceEventRecord Event) OpenRepairDetail()
    {
        // The fixture's event detail is opened for status 6, which the validation test later
        // expects to stay unchanged.
        var (phone, e) = api.EventDetail("6");
        phone.Execute("tap Enter Repair Detail");
        return (phone, e);
    }

    static void Fill(PhoneHost phone, bool problems = true)
    {
        foreach (var line in new[] { "type \"Roll Time *\" 08:15", "type \"Time of Arrival *\" 09:40", "type \"Odometer *\" 412345" })
            phone.Execute(line);
        // Without the problem rows the form is incomplete, which the validation test relies on.
        if (!problems)
            return;
        foreach (var (n, position, cause) in new[] { (2, "LF", "PUNCTURE"), (3, "RF", "WORN") })
            foreach (var line in new[] { $"pick \"Position *@{n}\" {position}", $"type \"Brand *@{n}\" Michelin", $"type \"Tread Pattern *@{n}\" XZA3",
                $"pick \"Cause of Failure *@{n}\" {cause}", $"pick \"Work Accomplished *@{n}\" Replace", $"pick \"Part Disposition *@{n}\" Scrap" })
                phone.Execute(line);
    }

    [Fact]
    public void Saving_enters_a_new_repair_detail_with_its_problems_and_reopening_updates_it()
    {
        var (phone, se) = OpenRepairDetail();
        Fill(phone);
        phone.Execute("type \"Valve@2\" TR-571");
        phone.Execute("type \"DOT On@2\" 4711");

        Assert.Contains("[alert] Saved: Repair details saved.", phone.Execute("tap Save"));
        phone.Execute("OK");

        Assert.Contains("label: Repair Detail: Entered", phone.Execute("show"));
        // A successful save moves the event from status 6 to 7.
        Assert.Equal("7", se.StatusTypeCode);
        var saved = se.RepairDetail!;
        Assert.Equal(("08:15", "09:40", "412345"), (saved.RollTime, saved.TimeOfArrival, saved.Odometer));
        // One technician detail is expected per filled problem row, with the Brand entry stored as
        // Make.
        Assert.Equal(["Michelin", "Michelin"], se.ProblemTechnicianDetail!.Select(d => d.Make));
        var problem = se.Problems!.First();
        var data = api.Store.Data;
        // Picker choices are stored as ids from the store's lookup lists, found here by their
        // display names.
        Assert.Equal(data.ProblemCauses.Single(c => c.Name == "PUNCTURE").Id, problem.CauseId);
        Assert.Equal(data.ProblemWorks.Single(c => c.Name == "Replace").Id, problem.WorkId);
        Assert.Equal(data.ProblemPartDispositions.Single(c => c.Name == "Scrap").Id, problem.PartDispositionId);
        // Valve and DOT On come from the typed fields. Ply is never entered by Fill, yet it is
        // expected to be "16".
        Assert.Equal(("TR-571", "4711", "16"), (problem.Valve, problem.DotOn, problem.Ply));

        se.StatusTypeCode = "6"; // the office sends the event back to the technician
        // Going back and reopening the form makes the page load the saved detail again, which the
        // shown entry and picker values confirm.
        phone.Execute("back");
        phone.Execute("tap Enter Repair Detail");
        var page = phone.Execute("show");
        Assert.Contains("entry: \"412345\"", page);
        Assert.Contains("picker: RF of", page);
        phone.Execute("type \"Odometer *\" 412399");
        phone.Execute("tap Save");
        phone.Execute("OK");

        // The same Id proves the second save updated the existing detail instead of creating a new
        // one.
        Assert.Equal(saved.Id, se.RepairDetail!.Id);
        Assert.Equal("412399", se.RepairDetail.Odometer);
    }

    [Fact]
    public void An_empty_required_field_is_refused_and_nothing_is_sent()
    {
        var (phone, se) = OpenRepairDetail();
        Fill(phone, problems: false);

        // The alert names the first missing field and the problem count, here row 1 of 2.
        Assert.Contains("[alert] Validation Error: Please select a Cause for Problem 1 of 2.", phone.Execute("tap Save"));
        phone.Execute("OK");

        // A refused save leaves the detail, the problem rows and the status exactly as they were.
        Assert.Null(se.RepairDetail);
        Assert.Empty(se.ProblemTechnicianDetail ?? []);
        Assert.Equal("6", se.StatusTypeCode);
    }
}
