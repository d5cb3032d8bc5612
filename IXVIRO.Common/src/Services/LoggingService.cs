/*
 * Wraps an ILogger so that information, warning and error entries share one structured template:
 * source, method, message and a JSON payload serialized before logging. Debug messages skip that
 * template and go straight to the logger with their own arguments.
 */
using Microsoft.Extensions.Logging;
using IXVIRO.Common.Extensions;
using System;

namespace IXVIRO.Common.Services
{
    public class LoggingService : ILoggingService
    {
        private readonly ILogger<LoggingService> _logger;


        public LoggingService(ILogger<LoggingService> logger)
        {
            _logger = logger;
        }

        public void LogInformation(string source, string method, string message, object? payload = null)
        {
            _logger.LogInformation("{Source}::{Method} - {Message} | Payload: {Payload}", source, method, message, SerializePayload(payload));
        }

        public void LogWarning(string source, string method, string message, object? payload = null)
        {
            _logger.LogWarning("{Source}::{Method} - {Message} | Payload: {Payload}", source, method, message, SerializePayload(payload));
        }

        public void LogError(string source, string method, string message, object? payload = null, Exception? ex = null)
        {
            // The exception may be null, in which case only the formatted message is logged.
            _logger.LogError(ex, "{Source}::{Method} - {Message} | Payload: {Payload}", source, method, message, SerializePayload(payload));
        }

        private static string? SerializePayload(object? payload)
        {
            // A null payload stays null and is logged as a null Payload value; otherwise the
            // ToJsonString extension produces the text.
            return payload?.ToJsonString();
        }

        public void LogDebug(string message, params object[] args)
        {
            // The message itself is the template, so its placeholders must match args in count and
            // order.
            _logger.LogDebug(message, args);
        }
    }
}
