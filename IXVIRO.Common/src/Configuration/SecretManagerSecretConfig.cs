using System;
using IXVIRO.Common.Extensions;
using Amazon;
using Amazon.SecretsManager;
using Amazon.SecretsManager.Model;

namespace IXVIRO.Common.Configuration
{
    #region SecretManagerSecretConfig Class

    /// <inheritdoc cref="ISecretManagerSecretConfig"/>
    public abstract class SecretManagerSecretConfig : ISecretManagerSecretConfig
    {
        #region Interface Properties

        /// <inheritdoc />
        public string SecretName { get; set; }

        /// <inheritdoc />
        public string Region { get; set; }

        #endregion
        
        #region Interface Methods

        /// <inheritdoc />
        public void ValidateCredentials()
        {
            // Both values are checked, and the first blank one throws an ArgumentNullException
            // naming that property.
            SecretName.ThrowIfNullWhitespace(nameof(SecretName));
            Region.ThrowIfNullWhitespace(nameof(Region));
        }

        /// <inheritdoc />
        public bool IsSecretManagerSecretConfig()
        {
            return !string.IsNullOrWhiteSpace(SecretName) && !string.IsNullOrWhiteSpace(Region);
        }
        #endregion
    }
    #endregion

    #region AwsSecretManagerSecretConfigExtensions Class

    public static class SecretManagerSecretConfigExtensions
    {
        /// <summary>Gets value of the specified secret from AWS Secrets Manager.</summary>
        /// <typeparam name="TConfig">
        /// The return type is the deserialized JSON secret into the specified class.
        /// </typeparam>
        /// <param name="awsSecretManagerSecretConfig">
        /// A valid AwsSecretManagerSecretConfig instance that includes at a minimum the following non-whitespace strings:
        /// 1) SecretName (the name of the secret – not the whole arn) and 
        /// 2) Region (the AWS region)
        /// </param>
        /// <returns></returns>
        public static TConfig GetSecret<TConfig>(this ISecretManagerSecretConfig awsSecretManagerSecretConfig)
        {
            try
            {
                var s = GetSecret(awsSecretManagerSecretConfig);

                // Failures from the fetch are also wrapped here, so "Json Deserialization Failed"
                // can hide a network or access error in its inner exception.
                return s.FromJsonString<TConfig>();
            }
            catch (Exception ex)
            {
                throw new Exception("Json Deserialization Failed", ex);
            }
        }

        public static string GetSecret(this ISecretManagerSecretConfig awsSecretManagerSecretConfig)
        {
            if (awsSecretManagerSecretConfig == null)
            {
                // A null config returns null, and the generic overload then fails deserialization
                // on the null string.
                return null;
            }
            
            // Validation runs before any client is built, so blank settings fail without a network
            // call.
            awsSecretManagerSecretConfig.ValidateCredentials();
            
            // RegionEndpoint.GetBySystemName returns an endpoint even for an unrecognized name, so
            // a mistyped region surfaces only when the request fails.
            IAmazonSecretsManager client = new AmazonSecretsManagerClient(RegionEndpoint.GetBySystemName(awsSecretManagerSecretConfig.Region));

            GetSecretValueRequest request = new GetSecretValueRequest
            {
                SecretId = awsSecretManagerSecretConfig.SecretName,
                VersionStage = "AWSCURRENT" // VersionStage defaults to AWSCURRENT if unspecified.
            };

            GetSecretValueResponse response = null;

            try
            {
                try
                {
                    // .Result blocks the calling thread and wraps failures in AggregateException.
                    response = client.GetSecretValueAsync(request).Result;

                }
                catch (DecryptionFailureException)
                {
                    // Secrets Manager can't decrypt the protected secret text using the provided KMS key.
                    throw;
                }
                catch (InternalServiceErrorException)
                {
                    // An error occurred on the server side.
                    throw;
                }
                catch (InvalidParameterException)
                {
                    // You provided an invalid value for a parameter.
                    throw;
                }
                catch (InvalidRequestException)
                {
                    // You provided a parameter value that is not valid for the current state of the resource.
                    throw;
                }
                catch (ResourceNotFoundException)
                {
                    // We can't find the resource that you asked for.
                    throw;
                }
                catch (AggregateException)
                {
                    // Most likely due to bad configuration
                    throw;
                }
            }
            catch (Exception ex)
            {
                // The secret name and region, never the secret value, go into the message.
                throw new Exception($"Unable to get secret. Name: {awsSecretManagerSecretConfig.SecretName}, Region: {awsSecretManagerSecretConfig.Region}", ex);
            }

            // SecretBinary is read as text, treated as Base64 and decoded to UTF-8; invalid
            // content throws here, outside the wrapper.
            return response.SecretString ?? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(new System.IO.StreamReader(response.SecretBinary).ReadToEnd()));
        }
    }
    #endregion
}
