// Stand-in for the Mono.Security.Protocol.Tls types that xsp4 names, gone from Mono 6.8: no SSL, plain HTTP only.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Mono.Security.Protocol.Tls
{
    public delegate AsymmetricAlgorithm PrivateKeySelectionCallback(X509Certificate certificate, string host);

    public delegate bool CertificateValidationCallback(X509Certificate certificate, int[] errors);

    public enum SecurityProtocolType
    {
    }

    public abstract class SslStreamBase : MemoryStream
    {
        public int CipherStrength { get; }
        public int KeyExchangeStrength { get; }
    }

    public class SslServerStream : SslStreamBase
    {
        public SslServerStream(Stream stream, X509Certificate certificate, bool requireClientCertificate, bool ownsStream)
        {
            throw new NotSupportedException();
        }

        public PrivateKeySelectionCallback PrivateKeyCertSelectionDelegate { get; set; }
        public CertificateValidationCallback ClientCertValidationDelegate { get; set; }
    }
}
