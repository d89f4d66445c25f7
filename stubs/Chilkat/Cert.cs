// Stand-in for Chilkat .NET's Cert, CertStore and PrivateKey (namespace Chilkat): the current
// user's "My" certificate store through X509Store, a certificate's private key as RSA PEM.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Chilkat
{
    public class CertStore
    {
        private readonly List<Cert> _certificates = new List<Cert>();

        public int NumCertificates => _certificates.Count;

        public bool OpenCurrentUserStore(bool readOnly)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(readOnly ? OpenFlags.ReadOnly : OpenFlags.ReadWrite);
                _certificates.Clear();
                foreach (var certificate in store.Certificates)
                    _certificates.Add(new Cert(certificate));
                return true;
            }
            catch (CryptographicException)
            {
                return false;
            }
            finally
            {
                store.Close();
            }
        }

        public Cert GetCertificate(int index)
        {
            return index >= 0 && index < _certificates.Count ? _certificates[index] : null;
        }
    }

    public class Cert
    {
        private readonly X509Certificate2 _certificate;

        internal Cert(X509Certificate2 certificate)
        {
            _certificate = certificate;
        }

        public string SerialNumber => _certificate.SerialNumber;
        public string IssuerCN => _certificate.GetNameInfo(X509NameType.SimpleName, true);
        public string SubjectCN => _certificate.GetNameInfo(X509NameType.SimpleName, false);
        public bool Expired => DateTime.Now > _certificate.NotAfter;
        public bool HasKeyContainer => _certificate.HasPrivateKey;

        /// <summary>
        /// The RSA private key, or null when the certificate has none or it may not be exported.
        /// </summary>
        public PrivateKey ExportPrivateKey()
        {
            try
            {
                // Only an RSA key becomes a PrivateKey; any other key type gives null here,
                // whereas Chilkat also exports ECC and DSA keys.
                return _certificate.PrivateKey is RSA rsa ? new PrivateKey(new RsaKey(rsa.ExportParameters(true))) : null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }
    }

    public class PrivateKey
    {
        private readonly RsaKey _key;

        internal PrivateKey(RsaKey key)
        {
            _key = key;
        }

        public string GetRsaPem()
        {
            return _key.ToPem(null);
        }
    }
}
