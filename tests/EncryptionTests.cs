/*
 * Unit tests for Encryption. They cover string round trips with non-ASCII text, file hashing, the
 * event sequence of a stream run, and the two ways a wrong password surfaces: through OnError when
 * a handler is attached, or as a thrown CryptographicException when none is. Two helpers run the
 * stream overloads on in-memory streams and return the output bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using EasyEncrypt.Classes;
using EasyEncrypt.Classes.Events;
using Xunit;

namespace EasyEncrypt.Tests
{
    public class EncryptionTests
    {
        /// <summary>
        /// 10,000 zero bytes that are never written, shared as plaintext by the stream tests.
        /// </summary>
        private static byte[] mPlain = new byte[10000];

        private static byte[] Encrypt(Encryption Crypt, string Password, byte[] Data)
        {
            MemoryStream OutStream = new MemoryStream();
            Crypt.Encrypt(Password, new MemoryStream(Data), OutStream);
            // ToArray returns the written bytes even if the call has closed the stream.
            return OutStream.ToArray();
        }

        private static byte[] Decrypt(Encryption Crypt, string Password, byte[] Data)
        {
            MemoryStream OutStream = new MemoryStream();
            Crypt.Decrypt(Password, new MemoryStream(Data), OutStream);
            return OutStream.ToArray();
        }

        [Fact]
        public void StringRoundTripKeepsNonAsciiText()
        {
            Encryption Crypt = new Encryption();
            string Text = "hello wörld, ünïcödé € ✓";

            string Cipher = Crypt.Encrypt("pw", Text);

            Assert.NotEqual(Text, Cipher);
            Assert.Equal(Text, Crypt.Decrypt("pw", Cipher));
        }

        [Fact]
        public void HashIsEqualForEqualContentOnly()
        {
            Encryption Crypt = new Encryption();
            // Two files hold identical text and one differs, so equal hashes must come from
            // content rather than from the path.
            string First = Path.GetTempFileName();
            string Same = Path.GetTempFileName();
            string Other = Path.GetTempFileName();
            File.WriteAllText(First, "some content");
            File.WriteAllText(Same, "some content");
            File.WriteAllText(Other, "other content");

            Assert.Equal(Crypt.GetHash(First), Crypt.GetHash(Same));
            Assert.NotEqual(Crypt.GetHash(First), Crypt.GetHash(Other));
        }

        [Fact]
        public void StreamRunFiresStartedProgressAndStopped()
        {
            Encryption Crypt = new Encryption();
            bool Started = false;
            bool Stopped = false;
            ProgressEvent Last = null;
            Crypt.OnStarted += delegate { Started = true; };
            Crypt.OnStopped += delegate { Stopped = true; };
            Crypt.OnProgress += delegate (object sender, ProgressEvent e) { Last = e; };

            byte[] Cipher = Encrypt(Crypt, "pw", mPlain);

            Assert.True(Started);
            Assert.True(Stopped);
            // The final progress event reports the full 10,000-byte length for both Current and
            // Total, which is 100% in MainForm's formula.
            Assert.Equal(mPlain.Length, Last.Current);
            Assert.Equal(mPlain.Length, Last.Total);
            Assert.Equal(mPlain, Decrypt(Crypt, "pw", Cipher));
        }

        [Fact]
        public void WrongPasswordRaisesOnErrorAndNotOnStopped()
        {
            Encryption Crypt = new Encryption();
            // Encrypts before the handlers are attached, so only the decrypt run is observed.
            byte[] Cipher = Encrypt(Crypt, "pw", mPlain);
            bool Stopped = false;
            Exception Error = null;
            Crypt.OnStopped += delegate { Stopped = true; };
            Crypt.OnError += delegate (object sender, ErrorEvent e) { Error = e.Exception; };

            Decrypt(Crypt, "wrong", Cipher);

            // IsAssignableFrom also accepts subclasses of CryptographicException.
            Assert.IsAssignableFrom<CryptographicException>(Error);
            Assert.False(Stopped);
        }

        [Fact]
        public void WrongPasswordWithoutHandlerThrowsToTheCaller()
        {
            Encryption Crypt = new Encryption();
            byte[] Cipher = Encrypt(Crypt, "pw", mPlain);

            // No OnError handler is attached, so the failure must propagate out of Decrypt.
            Assert.ThrowsAny<CryptographicException>(() => Decrypt(Crypt, "wrong", Cipher));
        }

        [Fact]
        public void OtherKeySizeDoesNotGiveThePlainTextBack()
        {
            Encryption Crypt = new Encryption();
            Crypt.KeySize = Encryption.AESKeySize.Good;
            byte[] Cipher = Encrypt(Crypt, "pw", mPlain);
            Crypt.KeySize = Encryption.AESKeySize.Best;
            // An empty error handler stops the exception from being thrown. Decrypt then returns
            // whatever output was written, which must not match the plaintext.
            Crypt.OnError += delegate { };

            Assert.NotEqual(mPlain, Decrypt(Crypt, "pw", Cipher));
        }
    }
}
