/*
 * Checks an RSA signature over a list of values joined into one string. Verify fails on any null
 * value. Otherwise it joins the values with a TFB.B separator, encodes the result as UTF-8, and
 * checks the Base64-decoded signature with one shared static RSA provider. The hash algorithm's
 * OID is looked up once, when the type is initialised. Because the key fields and the provider are
 * static, each constructor call imports the same parameters into that single instance.
 */
namespace A
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    internal class SignatureVerifier : JDB
    {
        private static byte[] PublicKeyModulus = new byte[128];
        private static byte[] PublicKeyExponent = new byte[] { 1, 0, 1 };
        private static RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider();
        private static string HashAlgorithmOid = CryptoConfig.MapNameToOID(TFB.B(0xd43e));

        internal SignatureVerifier()
        {
            RSAParameters parameters = new RSAParameters
            {
                Modulus = PublicKeyModulus,
                Exponent = PublicKeyExponent
            };
            Rsa.ImportParameters(parameters);
        }

        public override bool Verify(string signatureText, object[] values)
        {
            foreach (object obj2 in values)
            {
                // One null entry makes the whole check return false, rather than letting ToString
                // in JoinValues throw.
                if (obj2 == null)
                {
                    return false;
                }
            }
            string str = this.JoinValues(values);
            this.ComputeHash(str);
            // Malformed Base64 makes Convert.FromBase64String throw FormatException instead of
            // returning false.
            byte[] signature = Convert.FromBase64String(signatureText);
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            return Rsa.VerifyData(bytes, HashAlgorithmOid, signature);
        }

        private object ComputeHash(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return SHA256.Create().ComputeHash(bytes);
        }

        private string JoinValues(object[] values)
        {
            StringBuilder builder = new StringBuilder();
            foreach (object obj2 in values)
            {
                string source = obj2.ToString();
                builder.Append(source);
                builder.Append(TFB.B(0x2600));
            }
            string str = builder.ToString();
            // Removes one character of the separator appended after the last value, so values a
            // and b become a, separator, b.
            if (str.EndsWith(TFB.B(0x2600)))
            {
                str = str.Substring(0, str.Length - 1);
            }
            return str;
        }
    }
}
