using System.Threading;
using System.Threading.Tasks;
using IXVIRO.Common.Configuration;

namespace IXVIRO.Common.Services
{
    /// <inheritdoc cref="SecretsManagerService"/>
    public interface ISecretsManagerService
    {
        /// <inheritdoc cref="SecretsManagerService.GetSecretAsync(SecretManagerSecretConfig)"/>
        Task<string> GetSecretAsync(SecretManagerSecretConfig config);

        /// <inheritdoc cref="SecretsManagerService.GetSecretAsync(string,string)"/>
        Task<string> GetSecretAsync(string secretName, string region = "us-east-2");

        /// <inheritdoc cref="SecretsManagerService.TryGetJsonPropAsync(string,string,CancellationToken)"/>
        Task<string?> TryGetJsonPropAsync(string secretName, string prop, CancellationToken ct);

        /// <inheritdoc cref="SecretsManagerService.TryCacheAsync"/>
        Task<string?> TryCacheAsync(string secretName, CancellationToken ct);
    }
}
