using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace IXVIRO.Common.Extensions
{
    /// <summary>
    /// Provides extension methods for working with and normalizing string values.
    /// </summary>
    public static class StringExtensions
    {
        #region Validation Methods

        /// <summary>
        /// Determines whether the specified string is valid JSON.
        /// </summary>
        /// <param name="input">The string to validate.</param>
        /// <returns>True if the input is valid JSON; otherwise, false.</returns>
        public static bool IsValidJson(this string input)
        {
            try
            {
                // Null input throws ArgumentNullException, which this catch does not handle.
                JsonDocument.Parse(input);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether a string is a valid email address.
        /// </summary>
        public static bool IsValidEmail(this string? input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return false;

            try
            {
                var addr = new System.Net.Mail.MailAddress(input);
                return addr.Address == input;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether a string is a valid phone number in several common formats.
        /// </summary>
        /// <param name="input">The string to validate as a phone number.</param>
        /// <returns>True if the input matches a valid phone number pattern; otherwise, false.</returns>
        public static bool IsValidPhoneNumber(this string? input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return false;
            // Only spaces and hyphens are removed; parentheses or dots make the number fail. "+1
            // 555-123-4567" becomes "+15551234567", eleven digits, which passes.
            var sanitized = input.Replace(" ", "").Replace("-", "");
            return System.Text.RegularExpressions.Regex.IsMatch(sanitized, @"^\+?\d{10,15}$");
        }

        /// <summary>
        /// Determines whether the specified string contains only numeric characters.
        /// </summary>
        /// <param name="value">The string to validate.</param>
        /// <returns>True if the string consists only of digits (0-9); otherwise, false.</returns>
        public static bool IsNumeric(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;

            foreach (char c in value)
            {
                // char.IsDigit accepts Unicode decimal digits from other scripts, not only 0-9.
                if (!char.IsDigit(c))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Extracts initials from a string based on the first letter of each word (limited to the first three words by default).
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <param name="maxInitials">The maximum number of words to use (default is 3).</param>
        /// <returns>A string containing the initials.</returns>
        public static string GetInitials(this string input, int maxInitials = 3)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            // Take runs before Where, but RemoveEmptyEntries already drops blanks, so "ada  byron
            // king x" gives "ABK". A negative maxInitials yields an empty string.
            return string.Concat(
                input
                    .Split([' ', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries)
                    .Take(maxInitials)
                    .Where(w => !string.IsNullOrWhiteSpace(w))
                    .Select(w => char.ToUpper(w[0], CultureInfo.InvariantCulture))
            );
        }

        /// <summary>
        /// Throws an ArgumentNullException if the input is null, empty or comprised entirely
        /// of whitespace.
        /// </summary>
        /// <param name="input">The input to be checked for null or whitespace.</param>
        /// <param name="parameterName">The name of the parameter being checked.</param>
        /// <returns>The input if it's not null or whitespace</returns>
        /// <exception cref="ArgumentNullException">Thrown when the input is null or whitespace.</exception>
        public static string? ThrowIfNullWhitespace(this string input, string parameterName)
        {
            // The pattern matches empty, null and whitespace-only input, including line breaks in
            // Singleline mode.
            if (System.Text.RegularExpressions.Regex.IsMatch(input ?? string.Empty, @"^\s*$", RegexOptions.Singleline))
            {
                throw new ArgumentNullException(parameterName, "{" + parameterName + "} can not be null or whitespace.");
            }

            return input;
        }

        /// <summary>
        /// Returns the left portion of a string.
        /// </summary>
        /// <returns>The left portion of the string.</returns>
        public static string Left(this string input, int maxLength)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            // The sign is dropped, so Left(-3) acts like Left(3).
            maxLength = Math.Abs(maxLength);

            if (input.Length > maxLength)
            {
                return input.Substring(0, maxLength);
            }

            return input;
        }
        #endregion

        #region ToCamelCase

        /// <summary>
        /// Converts a PascalCase string into camelCase by lowercasing the first character
        /// and any subsequent capital letters, while preserving acronyms.
        /// </summary>
        /// <param name="input">The PascalCase string to convert.</param>
        /// <returns>The converted camelCase string.</returns>
        public static string ToCamelCase(this string input)
        {
            if (string.IsNullOrEmpty(input) || !char.IsUpper(input[0]))
                return input;

            var chars = input.ToCharArray();

            for (var i = 0; i < chars.Length; i++)
            {
                // Leading capitals are lowercased until the next character is lowercase:
                // "HTMLParser" becomes "htmlParser" and "Id" becomes "id".
                if (i == 1 && !char.IsUpper(chars[i]) || i > 0 && i + 1 < chars.Length && !char.IsUpper(chars[i + 1]))
                    break;

                chars[i] = char.ToLowerInvariant(chars[i]);
            }

            return new string(chars);
        }
        #endregion

        #region String Truncate
        
        /// <summary>
        /// Truncates a string to the specified maximum length and appends an optional suffix.
        /// Returns the string unchanged if it is null, empty, or shorter than the limit.
        /// </summary>
        /// <param name="value">The input string to truncate.</param>
        /// <param name="maxLength">The maximum allowed number of characters before truncation.</param>
        /// <param name="suffix">An optional suffix to append if truncation occurs (e.g., "...").</param>
        /// <returns>
        /// A truncated version of the string with the suffix appended if needed,
        /// or the original string if no truncation was necessary.
        /// </returns>
        public static string Truncate(this string value, int maxLength, string suffix = "")
        {
            // A negative length returns the value untouched. The suffix is appended after
            // maxLength characters, so the result is longer than maxLength.
            if (string.IsNullOrEmpty(value) || maxLength < 0)
                return value ?? string.Empty;

            if (value.Length <= maxLength)
                return value;

            return value.Substring(0, maxLength) + suffix;
        }
        #endregion
        
        #region String Encode/Decode Methods

        /// <summary>
        /// Converts the string to its Base64 representation (UTF-8 encoded).
        /// </summary>
        /// <param name="input">The string to convert.</param>
        /// <returns>
        /// A Base64-encoded string. Returns the input unchanged if null or empty.
        /// </returns>
        public static string ToBase64(this string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            var plainTextBytes = Encoding.UTF8.GetBytes(input);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Decodes a Base64-encoded string (UTF-8) back to its original text.
        /// </summary>
        /// <param name="input">The Base64 string to decode.</param>
        /// <returns>
        /// The decoded string, or the original input if decoding fails.
        /// </returns>
        public static string FromBase64(this string input)
        {
            try
            {
                // Null input throws inside the try and is returned as null by the catch.
                var bytes = Convert.FromBase64String(input);
                return Encoding.UTF8.GetString(bytes);
            }
            catch
            {
                // Return the original if input isn't valid Base64
                return input;
            }
        }
        #endregion
        
        #region Format numeric strings

        public static string ToNumericString(this string? input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            var sb = new StringBuilder(input.Length);
            foreach (char c in input)
            {
                if (char.IsDigit(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Whitespace around the digits and a leading sign are accepted; overflow, decimals and
        /// null all give 0.
        /// </summary>
        public static int ToIntOrZero(this string? input) =>
            int.TryParse(input, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)
                ? v
                : 0;

        public static long ToLongOrZero(this string? input) =>
            long.TryParse(input, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)
                ? v
                : 0L;
        #endregion
    }
}
