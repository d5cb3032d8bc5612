namespace IXVIRO.Mobile.Models;

/// <summary>
/// Sent through the messenger when location updates start (true) or stop (false).
/// </summary>
public record MessageData(string Message, bool Start);
