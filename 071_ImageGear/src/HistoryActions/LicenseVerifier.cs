/*
 * Checks whether a Base64 RSA signature matches a list of values. The values are joined into one
 * semicolon-separated string, encoded as UTF-8, and verified against the public key held in the
 * static N and E fields.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Palettes;
using Resources;

namespace HistoryActions
{
    internal class LicenseVerifier : IMetadataFilter
    {
        #region .ctor

        /// <summary>
        /// The static key fields are initialized before any constructor runs. Each new instance
        /// re-imports the same modulus and exponent into the one shared provider.
        /// </summary>
        internal LicenseVerifier()
        {
            RSAParameters parameters = new RSAParameters();
            parameters.Modulus = N;
            parameters.Exponent = E;

            _rsa.ImportParameters(parameters);
        }

        #endregion // .ctor

        #region Public Methods

        /// <summary>
        /// Returns false straight away if any argument is null, because ObjectsToSig calls ToString
        /// on every argument. A key that is not valid Base64 makes Convert.FromBase64String throw
        /// FormatException, and that exception is not caught here.
        /// </summary>
        public bool Verify(string key, object[] args)
        {
            foreach (object arg in args)
            {
                if (arg == null)
                    return false;
            }

            string sig_raw = ObjectsToSig(args);

            HashData(sig_raw);

            byte[] sig = Convert.FromBase64String(key);
            byte[] data = Encoding.UTF8.GetBytes(sig_raw);

            // VerifyData hashes data with the algorithm named by the OID field and checks sig
            // against that hash using the imported public key.
            return _rsa.VerifyData(data, _objIdRsaSHA256, sig);
        }

        #endregion // Public Methods

        #region Private Methods

        private object HashData(string data)
        {
            SHA256 sha256Hash = SHA256.Create();

            // From String to byte array
            byte[] sourceBytes = Encoding.UTF8.GetBytes(data);

            byte[] hashBytes = sha256Hash.ComputeHash(sourceBytes);

            return hashBytes;
        }

        /// <summary>
        /// Appends each argument's ToString followed by ';' and then trims the final separator, so
        /// {"a", 5} gives "a;5". An empty array gives an empty string.
        /// </summary>
        private string ObjectsToSig(object[] args)
        {
            var sb = new StringBuilder();

            foreach (var arg in args)
            {
                string strarg = arg.ToString();
                sb.Append(strarg);
                sb.Append(@";");
            }

            string sig_raw = sb.ToString();
            if (sig_raw.EndsWith(";"))
            {
                sig_raw = sig_raw.Substring(0, sig_raw.Length - 1);
            }

            return sig_raw;
        }

        #endregion Private Methods

        #region Public Key
        // Replace with the RSA public key modulus.
        static private byte[] N = new byte[] {
            (byte)0x00
            };

        static private byte[] E = new byte[] {
            (byte)0x01, (byte)0x00, (byte)0x01
            };
        #endregion //Public Key

        /// <summary>
        /// Static, so every LicenseVerifier instance imports its key into this one provider and
        /// verifies with it.
        /// </summary>
        static private System.Security.Cryptography.RSACryptoServiceProvider _rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
        static private string _objIdRsaSHA256 = CryptoConfig.MapNameToOID(ResourceStrings.rN());
    }
}
