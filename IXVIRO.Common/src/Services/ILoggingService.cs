using System;

namespace IXVIRO.Common.Services;

/// <inheritdoc cref="LoggingService"/>
public interface ILoggingService
{
    /// <inheritdoc cref="LoggingService.LogInformation"/>
    void LogInformation(string source, string method, string message, object? payload = null);
    
    /// <inheritdoc cref="LoggingService.LogWarning"/>
    void LogWarning(string source, string method, string message, object? payload = null);

    /// <inheritdoc cref="LoggingService.LogError"/>
    void LogError(string source, string method, string message, object? payload = null,
        Exception? ex = null);
    
    /// <inheritdoc cref="LoggingService.LogDebug"/>
    void LogDebug(string message, params object[] args);
}
