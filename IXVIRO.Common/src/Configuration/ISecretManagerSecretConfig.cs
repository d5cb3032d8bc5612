namespace IXVIRO.Common.Configuration
{
    /// <summary>
    /// Describes the location of a secret stored in AWS Secrets Manager.
    /// </summary>
    public interface ISecretManagerSecretConfig
    {
        /// <summary>
        /// The name of the secret (not the whole arn).
        /// </summary>
        string SecretName { get; set; }

        /// <summary>
        /// The AWS region that holds the secret.
        /// </summary>
        string Region { get; set; }

        /// <summary>
        /// Returns true if both <see cref="SecretName"/> and <see cref="Region"/> are non-whitespace strings.
        /// </summary>
        bool IsSecretManagerSecretConfig();

        /// <summary>
        /// Throws an ArgumentNullException if <see cref="SecretName"/> or <see cref="Region"/> is null or whitespace.
        /// </summary>
        void ValidateCredentials();
    }
}
