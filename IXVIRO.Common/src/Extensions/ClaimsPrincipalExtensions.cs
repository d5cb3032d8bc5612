using System.Security.Claims;

namespace IXVIRO.Common.Extensions
{
    /// <summary>
    /// Reads typed values and roles from a signed-in user's claims.
    /// </summary>
    public static class ClaimsPrincipalExtensions
    {
        /// <summary>
        /// The first claim of the type, converted to T; the default when it is missing or does
        /// not convert.
        /// </summary>
        public static T? GetClaimValue<T>(this ClaimsPrincipal user, string claimType, T? defaultValue = default)
        {
            var value = user.FindFirst(claimType)?.Value;
            if (value is null)
                return defaultValue;

            try
            {
                return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            }
            catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException)
            {
                return defaultValue;
            }
        }

        public static bool HasRole(this ClaimsPrincipal user, string role) => user.IsInRole(role);
    }
}
