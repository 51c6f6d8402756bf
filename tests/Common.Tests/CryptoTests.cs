/*
 * Checks NewC's hashing and encryption helpers against fixed results. It covers MD5 of text in
 * upper-case hex, of bytes, and of a file in lower-case hex, and how a missing file is reported.
 * It also covers string and byte round trips with the default key and a given key, and what comes
 * back for bad input.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Common.Tests
{
    /// <summary>Job 10: MD5 of text and files, 3DES with and without a key.</summary>
    public class CryptoTests
    {
        [Fact]
        public void Md5OfTextAndFiles()
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", NewC.GetMd5("abc", false));
            // With true only the middle 16 of the 32 hex digits are kept: characters 8 to 23 of
            // the full digest above.
            Assert.Equal("3CD24FB0D6963F7D", NewC.GetMd5("abc", true));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", BitConverter.ToString(NewC.MakeMD5(Encoding.ASCII.GetBytes("abc"))).Replace("-", "").ToLower());

            // The file holds the same three ASCII bytes, so its digest matches the text's, but
            // this helper gives it in lower case.
            var path = Path.Combine(Application.StartupPath, "md5.txt");
            File.WriteAllText(path, "abc");
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", NewC.GetMD5HashFromFile(path));
        }

        [Fact]
        public void Md5OfAMissingFileIsEmptyUnlessAskedToThrow()
        {
            var path = Path.Combine(Application.StartupPath, "no such file");
            // A missing file yields an empty string by default; passing true lets the
            // FileNotFoundException through instead.
            Assert.Equal("", NewC.GetMD5HashFromFile(path));
            Assert.Throws<FileNotFoundException>(() => NewC.GetMD5HashFromFile(path, true));
        }

        [Fact]
        public void EncryptAndDecryptRoundTrip()
        {
            var withoutKey = NewC.Encrypt("secret text");
            Assert.NotEqual("secret text", withoutKey);
            Assert.Equal("secret text", NewC.Decrypt(withoutKey));
            // The plaintext is pure ASCII, so the expected result does not depend on which
            // encoding decodes it.
            Assert.Equal("secret text", NewC.Decrypt(withoutKey, Encoding.Default));

            var withKey = NewC.Encrypt("secret text", "my key");
            // A given key must change the ciphertext, so the two results differ.
            Assert.NotEqual(withoutKey, withKey);
            Assert.Equal("secret text", NewC.Decrypt(withKey, "my key"));

            var bytes = new byte[] { 1, 2, 3 };
            Assert.Equal(bytes, NewC.Decrypt(NewC.Encrypt(bytes)));
            // The byte overloads take the key as bytes as well; here the plaintext array itself
            // serves as the key.
            Assert.Equal(bytes, NewC.Decrypt(NewC.Encrypt(bytes, bytes), bytes));
        }

        [Fact]
        public void DecryptOfBadInputIsEmpty()
        {
            // Text that is not Base64 makes Decrypt return an empty string rather than throw.
            Assert.Equal("", NewC.Decrypt("not base64!"));
            // A wrong key must not restore the plaintext; the test accepts any other result, empty
            // or not.
            Assert.NotEqual("secret text", NewC.Decrypt(NewC.Encrypt("secret text", "my key"), "other key"));
        }
    }
}
