/*
 * Tests how DiscoveryHttpMessageHandler builds the client's "-bin" auth header from a shared key
 * or a certificate file, and how the server side checks that header against its own key or
 * certificate. They also cover reading the caller name and the server certificate callback.
 * Headers turns a client-built pair into the dictionary a server would read, so each server check
 * gets the form the client produced. Certificate tests load discovery.pfx, which must sit beside
 * the test binaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Brimerel.Chromeleon.Discovery.Common.Auth;
using Microsoft.Extensions.Primitives;
using Xunit;

namespace Discovery.Common.Tests
{
    public class AuthHeaderTests
    {
        /// <summary>
        /// The file is looked up in the run's base directory, so certificate tests fail if the
        /// build does not copy it there.
        /// </summary>
        private static readonly string Pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "discovery.pfx");
        private const string PfxPassword = "sample";

        // What the server receives: the -bin header base64-encoded, the caller header as text.
        private static Dictionary<string, StringValues> Headers(KeyValuePair<string, byte[]> auth, string caller = null)
        {
            // The header value is binary, so it is sent base64-encoded; the server check is
            // expected to decode it, as the notBase64 case shows.
            var headers = new Dictionary<string, StringValues> { { auth.Key, Convert.ToBase64String(auth.Value) } };
            if (caller != null)
            {
                var callerHeader = DiscoveryHttpMessageHandler.GetCallerHeader(caller);
                headers.Add(callerHeader.Key, callerHeader.Value);
            }
            return headers;
        }

        [Fact]
        public void AuthHeaderFromKeyCarriesTheKeyBytes()
        {
            var header = DiscoveryHttpMessageHandler.GetAuthHeader("k1");

            Assert.Equal("DiscoveryAuthHeader-bin", header.Key);
            Assert.Equal(Encoding.ASCII.GetBytes("k1"), header.Value);
        }

        [Fact]
        public void ServerRefusesTheCertificatesPublicBytesWithoutItsPrivateKey()
        {
            // Only the public certificate bytes are sent here, with no private key behind them,
            // and the server must refuse them.
            var publicBytes = new KeyValuePair<string, byte[]>("DiscoveryAuthHeader-bin", new X509Certificate2(Pfx, PfxPassword).GetRawCertData());

            Assert.False(DiscoveryHttpMessageHandler.IsValidAuthHeaderValue(Headers(publicBytes), null, Pfx, PfxPassword));
        }

        [Fact]
        public void ServerAcceptsTheRightKeyOrCertificateOnly()
        {
            var keyHeaders = Headers(DiscoveryHttpMessageHandler.GetAuthHeader("k1"));
            // A null key together with a file path and password builds the certificate-based
            // header instead of a key header.
            var certHeaders = Headers(DiscoveryHttpMessageHandler.GetAuthHeader(null, Pfx, PfxPassword));

            Assert.True(DiscoveryHttpMessageHandler.IsValidAuthHeaderValue(keyHeaders, "k1"));
            Assert.False(DiscoveryHttpMessageHandler.IsValidAuthHeaderValue(keyHeaders, "k2"));
            Assert.True(DiscoveryHttpMessageHandler.IsValidAuthHeaderValue(certHeaders, null, Pfx, PfxPassword));
            // A key where the server expects a certificate is no certificate.
            Assert.False(DiscoveryHttpMessageHandler.IsValidAuthHeaderValue(keyHeaders, "k1", Pfx, PfxPassword));
            // Neither side configured: no key built into the code lets the request through.
            Assert.False(DiscoveryHttpMessageHandler.IsValidAuthHeaderValue(Headers(DiscoveryHttpMessageHandler.GetAuthHeader()), null));
        }

        [Fact]
        public void ServerRefusesMissingOrUndecodableHeaders()
        {
            // "k1" is two characters long, not a multiple of four, so base64 decoding fails; the
            // check must return false rather than throw.
            var notBase64 = new Dictionary<string, StringValues> { { "DiscoveryAuthHeader-bin", "k1" } };

            // An empty dictionary means the auth header is absent altogether.
            Assert.False(DiscoveryHttpMessageHandler.IsValidAuthHeaderValue(new Dictionary<string, StringValues>(), "k1"));
            Assert.False(DiscoveryHttpMessageHandler.IsValidAuthHeaderValue(notBase64, "k1"));
        }

        [Fact]
        public void CallerIsReadFromItsHeaderElseUnknown()
        {
            var auth = DiscoveryHttpMessageHandler.GetAuthHeader("k1");

            Assert.Equal("pc1", DiscoveryHttpMessageHandler.GetCallerHeaderValue(Headers(auth, "pc1")));
            // Without a caller header the value falls back to the literal "unknown".
            Assert.Equal("unknown", DiscoveryHttpMessageHandler.GetCallerHeaderValue(Headers(auth)));
        }

        [Fact]
        public void HandlerAcceptsSelfSignedServerCertificateOnlyWhenUntrustedRootIsIgnored()
        {
            var certificate = new X509Certificate2(Pfx, PfxPassword);
            var chain = new X509Chain();
            // This pins the precondition: the sample certificate does not build to a trusted root
            // on the test machine, so the chain reports errors.
            Assert.False(chain.Build(certificate));
            var request = new HttpRequestMessage(HttpMethod.Get, "https://localhost/");

            var handler = (HttpClientHandler)DiscoveryHttpMessageHandler.MessageHandler(
                new HttpClientHandler(), X509ChainStatusFlags.UntrustedRoot);
            var strict = (HttpClientHandler)DiscoveryHttpMessageHandler.MessageHandler(
                new HttpClientHandler(), DiscoveryHttpMessageHandler.DefaultCertIgnorredErrors);

            // Both handlers get the same chain; only the one whose ignored flags include
            // UntrustedRoot accepts it.
            Assert.True(handler.ServerCertificateCustomValidationCallback(request, certificate, chain, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.False(strict.ServerCertificateCustomValidationCallback(request, certificate, chain, SslPolicyErrors.RemoteCertificateChainErrors));
        }

        [Fact]
        public void CallbackPassesNoErrorsAndRefusesOtherPolicyErrorsOrAnEmptyChain()
        {
            var ignored = DiscoveryHttpMessageHandler.DefaultCertIgnorredErrors;

            // With no policy errors, null request, certificate and chain are accepted.
            Assert.True(DiscoveryHttpMessageHandler.CertificateCustomValidationCallbackHandler(null, null, null, SslPolicyErrors.None, ignored));
            // A name mismatch is refused even though the ignored flags only cover chain status.
            Assert.False(DiscoveryHttpMessageHandler.CertificateCustomValidationCallbackHandler(null, null, null, SslPolicyErrors.RemoteCertificateNameMismatch, ignored));
            // A chain that was never built has no status entries, and the test expects that to be
            // refused rather than read as every error ignored.
            Assert.False(DiscoveryHttpMessageHandler.CertificateCustomValidationCallbackHandler(null, null, new X509Chain(), SslPolicyErrors.RemoteCertificateChainErrors, ignored));
        }
    }
}
