/*
 * Fixes the expected results of the string extension helpers and TextFormatter on ordinary, edge
 * and invalid input, including null, empty, whitespace, negative lengths and values too large for
 * int.
 */
using IXVIRO.Common.Extensions;
using IXVIRO.Common.Utility;
using Xunit;

namespace IXVIRO.Tests.Common;

public class StringExtensionsTests
{
    [Fact]
    public void Validity_checks()
    {
        Assert.True("{\"a\":[1]}".IsValidJson());
        Assert.False("{a".IsValidJson());

        Assert.True("tech@ixviro.com".IsValidEmail());
        // The display-name form with angle brackets is refused.
        Assert.False("Tech <tech@ixviro.com>".IsValidEmail());
        Assert.False(((string?)null).IsValidEmail());

        Assert.True("+1 555-123-4567".IsValidPhoneNumber());
        // A leading "+" with dashes passes, but parentheses fail.
        Assert.False("(555) 123-4567".IsValidPhoneNumber());

        Assert.True("0123".IsNumeric());
        Assert.False("12a".IsNumeric());
        Assert.False("".IsNumeric());

        // Repeated spaces add no initial. Only "A", "B" and "K" are expected, so the fourth word's
        // letter is left out.
        Assert.Equal("ABK", "ada  byron king x".GetInitials());
        Assert.Equal("ok", "ok".ThrowIfNullWhitespace("p"));
        // Whitespace-only input throws ArgumentNullException carrying the given parameter name.
        Assert.Equal("p", Assert.Throws<ArgumentNullException>(() => " \n ".ThrowIfNullWhitespace("p")).ParamName);
    }

    [Fact]
    public void Left_and_Truncate()
    {
        Assert.Equal("abc", "abcdef".Left(3));
        // A negative length acts like its absolute value, and a length past the end returns the
        // whole string.
        Assert.Equal("abc", "abcdef".Left(-3));
        Assert.Equal("ab", "ab".Left(5));

        // The suffix is added only when text is actually cut. A negative length leaves the string
        // unchanged, and null gives "".
        Assert.Equal("abc...", "abcdef".Truncate(3, "..."));
        Assert.Equal("abc", "abc".Truncate(3, "..."));
        Assert.Equal("abc", "abc".Truncate(-1));
        Assert.Equal("", ((string)null!).Truncate(3));
    }

    /// <summary>
    /// The run of leading capitals is lowered except for the last one when a lower-case letter
    /// follows it, so "HTMLParser" becomes "htmlParser" while "ID" becomes all lower case.
    /// </summary>
    [Theory]
    [InlineData("HTMLParser", "htmlParser")]
    [InlineData("PascalCase", "pascalCase")]
    [InlineData("Id", "id")]
    [InlineData("ID", "id")]
    [InlineData("already", "already")]
    public void ToCamelCase_lowers_leading_capitals_keeping_acronym_boundary(string input, string expected)
        => Assert.Equal(expected, input.ToCamelCase());

    [Fact]
    public void Base64_round_trip_and_invalid_input_returned_unchanged()
    {
        Assert.Equal("SGk=", "Hi".ToBase64());
        // The round trip keeps non-ASCII characters intact.
        Assert.Equal("héllo ✓", "héllo ✓".ToBase64().FromBase64());
        // Text that is not base64 comes back unchanged instead of throwing.
        Assert.Equal("not base64!", "not base64!".FromBase64());
    }

    [Fact]
    public void ToNumericString_and_ToIntOrZero()
    {
        // Only digits are kept, and null gives "".
        Assert.Equal("5551234567", "(555) 123-4567".ToNumericString());
        Assert.Equal("", ((string?)null).ToNumericString());

        // Surrounding spaces are allowed. Decimals, values beyond int range and null give 0, while
        // the long version accepts the large value.
        Assert.Equal(-42, " -42 ".ToIntOrZero());
        Assert.Equal(0, "1.5".ToIntOrZero());
        Assert.Equal(0, "99999999999".ToIntOrZero());
        Assert.Equal(0, ((string?)null).ToIntOrZero());
        Assert.Equal(99999999999L, "99999999999".ToLongOrZero());
    }

    [Fact]
    public void TextFormatter_joins_non_blank_parts()
    {
        // Null and whitespace-only parts are skipped. The first case, which has a state, shows ",
        // " before it; the second, which has none, has no comma.
        Assert.Equal("1 Main St Apt 2, OH 43215", TextFormatter.FormatAddress("1 Main St", "Apt 2", null, "OH", "43215"));
        Assert.Equal("1 Main St Bldg 3 43215", TextFormatter.FormatAddress("1 Main St", " ", "Bldg 3", "", "43215"));
        Assert.Equal("", TextFormatter.FormatAddress(null!, null, null, null, null));
    }
}
