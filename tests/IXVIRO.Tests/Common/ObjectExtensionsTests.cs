/*
 * Unit tests for the object extensions in IXVIRO.Common.Extensions: UpdateFrom's property copying,
 * the JSON string round trip, ToType, AllPropertiesNull and ThrowIfNull. Part and PartRequest
 * differ in name case, numeric type and writability, so each UpdateFrom rule shows in which names
 * come back in its returned list.
 */
using System.Text.Json;
using IXVIRO.Common.Extensions;
using Xunit;

namespace IXVIRO.Tests.Common;

public class ObjectExtensionsTests
{
    /// <summary>
    /// Part.Size is long where PartRequest.Size is int, and Part.Fixed has no setter, so both must
    /// be skipped; NAME differs from Name only in case.
    /// </summary>
    class Part { public string? Name { get; set; } public int Count { get; set; } public long Size { get; set; } public string? Note { get; set; } public string Fixed => "f"; }
    class PartRequest { public string? NAME { get; set; } public int Count { get; set; } public int Size { get; set; } public string? Note { get; set; } public string Fixed { get; set; } = "x"; }

    [Fact]
    public void UpdateFrom_copies_changed_assignable_properties_and_honours_field_list()
    {
        var part = new Part { Name = "old", Count = 5, Size = 1, Note = "keep" };
        var req = new PartRequest { NAME = "new", Count = 5, Size = 9, Note = null };

        var updated = part.UpdateFrom(req, forceUpdate: false);
        // Name matched ignoring case; Count equal; Size int->long skipped; null Note written; read-only Fixed skipped.
        Assert.Equal(new[] { "Name", "Note" }, updated);
        Assert.Equal(("new", 1L, (string?)null), (part.Name, part.Size, part.Note));

        var part2 = new Part { Name = "old", Note = "keep" };
        // Field names are trimmed and matched ignoring case, so " name " and "NAME" select Name
        // once, while the unknown and blank entries are ignored and Note keeps its value.
        var only = part2.UpdateFrom(new PartRequest { NAME = "n2", Note = "changed" }, new[] { " name ", "NAME", "Missing", " " });
        Assert.Equal(new[] { "Name" }, only);
        Assert.Equal(("n2", "keep"), (part2.Name, part2.Note));

        // An equal value is copied only with forceUpdate; the same call without it returns
        // nothing.
        var forced = part2.UpdateFrom(new PartRequest { NAME = "n2" }, new[] { "Name" }, forceUpdate: true);
        Assert.Equal(new[] { "Name" }, forced);
        Assert.Empty(part2.UpdateFrom(new PartRequest { NAME = "n2" }, new[] { "Name" }));

        var part3 = new Part();
        part3.UpdateFrom(new PartRequest { NAME = "via short overload" });
        Assert.Equal("via short overload", part3.Name);
        // A null target gives an empty list instead of throwing.
        Assert.Empty(((Part?)null).UpdateFrom(req, null, true));

        // A null source value whose type does not fit the target is skipped, not reset to default.
        var part4 = new Part { Count = 5, Size = 7 };
        var nulls = new { Count = (int?)null, Size = (string?)null };
        Assert.Empty(part4.UpdateFrom(nulls, forceUpdate: true));
        Assert.Empty(part4.UpdateFrom(nulls, new[] { "Count", "Size" }));
        Assert.Equal((5, 7L), (part4.Count, part4.Size));
    }

    [Fact]
    public void Json_round_trip_is_indented_and_case_insensitive_and_rejects_empty_or_null()
    {
        // Output is indented, and reading matches lowercase JSON names to Part's properties.
        var json = new Part { Name = "Widget", Count = 3 }.ToJsonString();
        Assert.Contains("\n", json);
        var back = json.FromJsonString<Part>();
        Assert.Equal(("Widget", 3), (back.Name, back.Count));
        Assert.Equal("Widget", "{\"name\":\"Widget\"}".FromJsonString<Part>().Name);
        Assert.Contains("\"id\": 1", ((object)new { id = 1 }).ToJsonString());

        // Blank text throws ArgumentException, the JSON literal null throws JsonException, and
        // malformed text fails while parsing.
        Assert.Throws<ArgumentException>(() => " ".FromJsonString<Part>());
        Assert.Throws<JsonException>(() => "null".FromJsonString<Part>());
        Assert.ThrowsAny<JsonException>(() => "{not json".FromJsonString<Part>());
    }

    [Fact]
    public void ToType_reads_Body_of_a_JsonElement_or_round_trips_an_object()
    {
        // With a Body property, ToType reads that inner object and ignores the outer name; without
        // one it reads the element itself.
        var wrapped = JsonDocument.Parse("{\"Body\":{\"name\":\"inner\"},\"name\":\"outer\"}").RootElement;
        Assert.Equal("inner", ((Part)wrapped.ToType(typeof(Part))).Name);

        var plain = JsonDocument.Parse("{\"name\":\"outer\"}").RootElement;
        Assert.Equal("outer", ((Part)plain.ToType(typeof(Part))).Name);

        // A plain object is converted through JSON, so NAME reaches Name by the same
        // case-insensitive match.
        var converted = (Part)new PartRequest { NAME = "req", Count = 2 }.ToType(typeof(Part));
        Assert.Equal(("req", 2), (converted.Name, converted.Count));
    }

    [Fact]
    public void AllPropertiesNull_and_ThrowIfNull()
    {
        // A null object counts as all-null, and any non-null property, even 0, makes the answer
        // false.
        Assert.True(((object?)null)!.AllPropertiesNull());
        Assert.True(new { A = (string?)null, B = (object?)null }.AllPropertiesNull());
        Assert.False(new { A = (string?)null, B = 0 }.AllPropertiesNull());

        Assert.Equal("v", "v".ThrowIfNull("p"));
        var ex = Assert.Throws<ArgumentNullException>(() => ((string?)null).ThrowIfNull("p", "Needed."));
        Assert.Equal("p", ex.ParamName);
        Assert.Contains("p can not be null. Needed.", ex.Message);
    }
}
