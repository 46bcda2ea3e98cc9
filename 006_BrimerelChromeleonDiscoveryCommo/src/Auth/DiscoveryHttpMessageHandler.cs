using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System;

namespace Brimerel.Chromeleon.Discovery.Common.Auth
{
    /// <summary>
    /// A class that provide auth, common called by both ends(Client and Server)
    /// </summary>
    public class DiscoveryHttpMessageHandler
    {
        /// <summary>
        /// Default ignored chain status flags; no chain errors are ignored, so certificates must chain to a root in the client's trusted store.
        /// </summary>
        public static readonly X509ChainStatusFlags DefaultCertIgnorredErrors = X509ChainStatusFlags.NoError;

        public static bool CertificateCustomValidationCallbackHandler(
            System.Net.Http.HttpRequestMessage message,
            X509Certificate2 certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors,
            X509ChainStatusFlags ignorredErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            if (sslPolicyErrors != SslPolicyErrors.RemoteCertificateChainErrors
                || chain?.ChainStatus == null
                || chain.ChainStatus.Length == 0)
            {
                return false;
            }

            return chain.ChainStatus.All(cs => ignorredErrors.HasFlag(cs.Status));
        }
        /// <summary>
        /// Returns <see cref="string"/> key <see cref="byte"/> array value pair that can be used as discovery request header
        /// </summary>
        public static KeyValuePair<string, byte[]> GetAuthHeader(string authenticationKey = null, string certPath = null, string certPassword = null)
        {
            byte[] content;

            if (!string.IsNullOrEmpty(certPath) && !string.IsNullOrEmpty(certPassword))
            {
                content = LoadCertificate(certPath, certPassword);
            }
            else
            {
                var keyValue = authenticationKey ?? string.Empty;

                content = Encoding.ASCII.GetBytes(keyValue);
            }

            return new KeyValuePair<string, byte[]>("DiscoveryAuthHeader-bin", content);
        }

        /// <summary>
        /// Returns <see cref="string"/> key <see cref="string"/> value pair that can be used as discovery request header
        /// </summary>
        public static KeyValuePair<string, string> GetCallerHeader(string name = null)
        {
            var keyValue = name ?? Environment.MachineName;

            return new KeyValuePair<string, string>("DiscoveryCallerHeader", keyValue);
        }

        /// <summary>
        /// Returns the caller identity from passed headers.  Returns "unknown" if header not present
        /// </summary>
        /// <param name="headers">Request headers to process</param>
        /// <returns>Value of caller header, or "unknown" if absent</returns>
        public static string GetCallerHeaderValue(IDictionary<string, Microsoft.Extensions.Primitives.StringValues> headers)
        {
            if (!headers.ContainsKey("DiscoveryCallerHeader"))
            {
                return "unknown";
            }

            return headers["DiscoveryCallerHeader"].ToString();
        }

        /// <summary>
        /// Provides check if passed key could satisfy with our internal comparison checks in .NET
        /// </summary>
        /// <param name="headers">Request headers to process</param>
        public static bool IsValidAuthHeaderValue(IDictionary<string, Microsoft.Extensions.Primitives.StringValues> headers, string authenticationKey = null,
            string certPath = null, string certPassword = null)
        {
            var authRetrievedKey = string.Empty;

            if (headers.ContainsKey("DiscoveryAuthHeader-bin"))
            {
                var headeredKey = headers["DiscoveryAuthHeader-bin"];
                try
                {
                    var headerByteArray = Convert.FromBase64String(headeredKey);
                    if (!string.IsNullOrEmpty(certPath) && !string.IsNullOrEmpty(certPassword))
                    {
                        return IsCertificateValid(certPath, certPassword, headerByteArray);
                    }
                    authRetrievedKey = Encoding.ASCII.GetString(headerByteArray);
                }
                catch
                {
                    authRetrievedKey = null;
                }
            }

            if (!string.IsNullOrEmpty(authenticationKey))
            {
                return authenticationKey.Equals(authRetrievedKey);
            }

            return false;
        }

        public static System.Net.Http.HttpMessageHandler MessageHandler(System.Net.Http.HttpMessageHandler message, X509ChainStatusFlags ignorredErrors)
        {
            if (message is HttpClientHandler httpClientHandler)
            {
                httpClientHandler.ServerCertificateCustomValidationCallback +=
                    (HttpRequestMessage sender, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) =>
                    {
                        return CertificateCustomValidationCallbackHandler(
                            sender,
                            certificate,
                            chain,
                            sslPolicyErrors,
                            ignorredErrors);
                    };
            }

            return message;
        }

        private static bool IsCertificateValid(string certPath, string certPassword, byte[] signature)
        {
            var certFromFile = new X509Certificate2(certPath, certPassword);
            return certFromFile.GetRSAPublicKey().VerifyData(certFromFile.GetRawCertData(), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        /// <summary>
        /// The certificate signed with its private key, so that only a holder of that key can build the header.
        /// </summary>
        private static byte[] LoadCertificate(string certPath, string certPassword)
        {
            var certificate = new X509Certificate2(certPath, certPassword);
            return certificate.GetRSAPrivateKey().SignData(certificate.GetRawCertData(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
    }
}
