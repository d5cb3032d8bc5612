/*
 * Fetches secret strings from AWS Secrets Manager and reads single properties from JSON secrets.
 * GetSecretAsync calls the service every time. TryCacheAsync keeps fetched strings in a static
 * dictionary shared by all instances, and TryGetJsonPropAsync reads through that cache and parses
 * one property.
 */
using Amazon;
using Amazon.SecretsManager;
using Amazon.SecretsManager.Model;
using IXVIRO.Common.Configuration;
using System.Collections.Concurrent;
using System.Text.Json;

namespace IXVIRO.Common.Services
{
    public class SecretsManagerService : ISecretsManagerService
    {
        public async Task<string> GetSecretAsync(SecretManagerSecretConfig config)
        {
            return await GetSecretAsync(config.SecretName, config.Region);
        }

        public async Task<string> GetSecretAsync(string secretName, string region = "us-east-2")
        {
            if (string.IsNullOrEmpty(secretName) || string.IsNullOrEmpty(region))
                throw new ArgumentException("SecretName must be provided.");

            try
            {
                var regionEndpoint = RegionEndpoint.GetBySystemName(region);
                using var secretsManagerClient = new AmazonSecretsManagerClient(regionEndpoint);

                var request = new GetSecretValueRequest
                {
                    SecretId = secretName
                };

                var response = await secretsManagerClient.GetSecretValueAsync(request);

                // A secret stored only as binary has no SecretString, so the caller gets an empty
                // string.
                return response.SecretString ?? string.Empty;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error retrieving secret: " + ex.Message);
                // The error is written to the console, then rethrown with its original stack
                // trace.
                throw; // Re-throw to let the caller handle this based on their logic
            }
        }

        public async Task<string?> TryGetJsonPropAsync(string secretName, string prop, CancellationToken ct)
        {
            var json = await TryCacheAsync(secretName, ct);
            
            // Fetch failures propagate, but an empty or malformed secret, a non-object root, a
            // missing property or a non-string value all end in null.
            try
            {
                using var doc = JsonDocument.Parse(json);
                
                if (doc.RootElement.TryGetProperty(prop, out var value))
                {
                    return value.GetString();
                }
            }
            catch
            {
                // ignore parse errors
            }

            return null;
        }

        /// <summary>
        /// Despite its name, the second tuple item holds the time the secret was fetched.
        /// </summary>
        private static readonly ConcurrentDictionary<string, (string Value, DateTimeOffset ExpiresAt)> _cache = new();

        public async Task<string> TryCacheAsync(string secretName, CancellationToken ct)
        {
            // An entry is reused while under ten minutes old; concurrent misses may each fetch,
            // and the last write wins.
            if (_cache.TryGetValue(secretName, out var item) &&
                (DateTimeOffset.UtcNow - item.ExpiresAt) < TimeSpan.FromMinutes(10))
                return item.Value;

            // Always uses region us-east-2.
            var json = await GetSecretAsync(secretName, "us-east-2");
            _cache[secretName] = (json, DateTimeOffset.UtcNow);
            return json;
        }
    }
}
