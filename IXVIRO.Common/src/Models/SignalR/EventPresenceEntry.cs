/*
 * Immutable record of a user name and when that user was last seen.
 */
namespace IXVIRO.Common.Models.SignalR;

public sealed record EventPresenceEntry(string UserName, DateTimeOffset LastSeenUtc);
