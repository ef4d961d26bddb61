/*
 * Encrypts and decrypts strings, files and streams with a Rijndael cipher whose key and IV are
 * derived from a password and a fixed salt, and computes a hex SHA-1 digest of a file. The string
 * and file overloads wrap their data in streams and hand them to the two stream overloads. Those
 * stream overloads share the instance's salt, buffer length and key size, so encryption and
 * decryption must use the same password and key size. Start, progress, stop and error are reported
 * through events, and an error is thrown again when nobody handles OnError.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

using EasyEncrypt.Classes.Events;

namespace EasyEncrypt.Classes
{
    public class Encryption
    {
        #region //Ints, Variables, Events, Declarations, Constants
        /// <summary>
        /// Values are bit counts assigned straight to the cipher's KeySize, and the key takes
        /// value/8 derived bytes, so Good gives 16 key bytes and Best gives 32.
        /// </summary>
        public enum AESKeySize : int
        {
            Good = 128,
            Best = 256
        }

        /// <summary>
        /// Fixed salt combined with every password; changing it changes every derived key and IV,
        /// so earlier output would no longer decrypt.
        /// </summary>
        private byte[] mSalt = {
             0x53, 0x41, 0x4c, 0x54,
             0x2d, 0x43, 0x48, 0x41,
             0x4e, 0x47, 0x45, 0x4d,
             0x45
        };

        /// <summary>
        /// Size of each read from the input; it sets how often progress is reported, not the bytes
        /// produced.
        /// </summary>
        private int mBufferLen = 4096;
        /// <summary>
        /// Must match between encrypting and decrypting, because it decides how many derived bytes
        /// form the key and therefore which following bytes become the IV.
        /// </summary>
        private AESKeySize mKeySize = AESKeySize.Best;

        public AESKeySize KeySize
        {
            get
            {
                return mKeySize;
            }
            set
            {
                mKeySize = value;
            }
        }

        public event ProgressEventHandler OnProgress;
        public event NotificationErrorEventHandler OnError;
        public event EventHandler OnStarted;
        public event EventHandler OnStopped;
        #endregion

        #region //Event Dispatchers
        /// <summary>
        /// Current is the running count of input bytes read and Total is the input stream's length.
        /// </summary>
        private void Do_OnProgress(Object Sender, string Status, long Current, long Total)
        {
            if (OnProgress != null)
            {
                OnProgress(Sender, new ProgressEvent(Status, Current, Total));
            }
        }

        /// <summary>
        /// With no OnError subscriber the exception is thrown again out of the caller's catch
        /// block. With a subscriber, the Encrypt or Decrypt call returns normally after the failure
        /// and OnStopped is not raised.
        /// </summary>
        private void Do_OnError(Object Sender, Exception e)
        {
            if (OnError != null)
            {
                OnError(Sender, new ErrorEvent(e));
            }
            else
            {
                throw e;
            }
        }

        private void Do_OnStarted(Object Sender)
        {
            if (OnStarted != null)
            {
                OnStarted(Sender, new EventArgs());
            }
        }

        private void Do_OnStopped(Object Sender)
        {
            if (OnStopped != null)
            {
                OnStopped(Sender, new EventArgs());
            }
        }
        #endregion 

        #region //String Encryption/Decryption

        /// <summary>
        /// Encrypt a string - internal use only
        /// </summary>
        public string Encrypt(string Password, string InData)
        {
            // Plaintext is UTF-8 encoded, but ciphertext bytes are mapped through code page 28591
            // (Latin-1), one char per byte. Decrypt can then turn the string back into the same
            // bytes: byte 0xE9 becomes char U+00E9 and maps back to 0xE9.
            MemoryStream InStream = new MemoryStream(Encoding.UTF8.GetBytes(InData));
            MemoryStream OutStream = new MemoryStream();
            Encrypt(Password, InStream, OutStream);
            // Writing left the position at the end, so without rewinding Read would return no
            // bytes.
            OutStream.Seek(0, SeekOrigin.Begin);
            byte[] buff = new byte[OutStream.Length];
            OutStream.Read(buff, 0, buff.Length);
            string result = Encoding.GetEncoding(28591).GetString(buff);
            OutStream.Close();
            InStream.Close();
            return result;
        }

        /// <summary>
        /// Decrypt a string - internal use only
        /// </summary>
        public string Decrypt(string Password, string InData)
        {
            // Reverses Encrypt's byte-per-char mapping before decrypting, then reads the plaintext
            // as UTF-8; only strings produced by the string Encrypt round-trip.
            MemoryStream InStream = new MemoryStream(Encoding.GetEncoding(28591).GetBytes(InData));
            MemoryStream OutStream = new MemoryStream();
            Decrypt(Password, InStream, OutStream);
            OutStream.Seek(0, SeekOrigin.Begin);
            byte[] buff = new byte[OutStream.Length];
            OutStream.Read(buff, 0, buff.Length);
            string result = Encoding.UTF8.GetString(buff);
            OutStream.Close();
            InStream.Close();
            return result;
        }
        #endregion

        #region //File Encryption/Decryption
        /// <summary>
        /// Encrypt a file
        /// </summary>
        /// <param name="Password">Secret Code</param>
        /// <param name="InFile">Infile</param>
        /// <param name="OutFile">Outfile</param>
        public void Encrypt(string Password, string InFile, string OutFile)
        {
            // FileMode.Create overwrites OutFile, and both files are closed when the stream
            // overload returns or throws.
            using (FileStream InStream = new FileStream(InFile, FileMode.Open, FileAccess.Read))
            using (FileStream OutStream = new FileStream(OutFile, FileMode.Create, FileAccess.Write))
            {
                Encrypt(Password, InStream, OutStream);
            }
        }

        /// <summary>
        /// Encrypt a file
        /// </summary>
        /// <param name="Password">Secret Code</param>
        /// <param name="InStream">Infile</param>
        /// <param name="OutStream">Outfile</param>
        public void Encrypt(string Password, Stream InStream, Stream OutStream)
        {
            try
            {
                Do_OnStarted(this);

                // Key and IV come from one derivation sequence: the first KeySize/8 bytes form the
                // key and the next 16 the IV. With Best that is 32 key bytes, then 16 IV bytes,
                // and Decrypt repeats the same sequence to get identical values.
                PasswordDeriveBytes PassKey =new PasswordDeriveBytes(Password, mSalt);
                Rijndael Key = Rijndael.Create();

                // Any value other than Best, including an integer cast outside the enum, uses 128
                // bits.
                if (mKeySize == AESKeySize.Best)
                    Key.KeySize = (int)AESKeySize.Best;
                else
                    Key.KeySize = (int)AESKeySize.Good;

                Key.Key = PassKey.GetBytes(Key.KeySize / 8);
                // 16 bytes matches Rijndael's default 128-bit block size.
                Key.IV = PassKey.GetBytes(16);

                ICryptoTransform KeyP = Key.CreateEncryptor();

                // Ciphertext goes into OutStream through this wrapper, which is not closed here,
                // so the caller keeps ownership of OutStream.
                CryptoStream Crypt = new CryptoStream(OutStream, KeyP, CryptoStreamMode.Write);

                byte[] Buff = new byte[mBufferLen];
                int l = 0;
                long Total = 0;
                do
                {
                    // Read may return fewer bytes than requested, so only l bytes are written;
                    // zero means end of input.
                    l = InStream.Read(Buff,0,mBufferLen);

                    if (l == 0)
                        break;

                    Total += l;
                    // InStream.Length needs a seekable stream; a non-seekable one throws here and
                    // takes the error path.
                    Do_OnProgress(this, "Encrypting", Total, InStream.Length);

                    Crypt.Write(Buff, 0, l);
                } while (l != 0);

                // Writes the final padded block; without it the ciphertext tail is missing. With
                // the default PKCS7 padding, output rounds up to the next multiple of 16, so a
                // 20-byte input gives 32 bytes and a 32-byte input gives 48.
                Crypt.FlushFinalBlock();
                Do_OnStopped(this);
            }
            catch (Exception e)
            {
                Do_OnError(this, e);
            }
        }
        /// <summary>
        /// Decrypt a file
        /// </summary>
        /// <param name="Password">Secret Code</param>
        /// <param name="InFile">Infile</param>
        /// <param name="OutFile">Outfile</param>
        public void Decrypt(string Password, string InFile, string OutFile)
        {
            using (FileStream InStream = new FileStream(InFile, FileMode.Open, FileAccess.Read))
            using (FileStream OutStream = new FileStream(OutFile, FileMode.Create, FileAccess.Write))
            {
                Decrypt(Password, InStream, OutStream);
            }
        }

        /// <summary>
        /// Decrypt a file
        /// </summary>
        /// <param name="Password">Secret Code</param>
        /// <param name="InStream">Infile</param>
        /// <param name="OutStream">Outfile</param>
        public void Decrypt(string Password, Stream InStream, Stream OutStream)
        {
            try
            {
                Do_OnStarted(this);

                PasswordDeriveBytes PassKey = new PasswordDeriveBytes(Password, mSalt);
                Rijndael Key = Rijndael.Create();

                if (mKeySize == AESKeySize.Best)
                    Key.KeySize = (int)AESKeySize.Best;
                else
                    Key.KeySize = (int)AESKeySize.Good;

                Key.Key = PassKey.GetBytes(Key.KeySize / 8);
                Key.IV = PassKey.GetBytes(16);

                // Derivation must mirror Encrypt exactly; a different password or key size gives a
                // different key and IV, and the failure can surface at FlushFinalBlock through
                // OnError.
                ICryptoTransform KeyP = Key.CreateDecryptor();

                CryptoStream Crypt = new CryptoStream(OutStream, KeyP, CryptoStreamMode.Write);

                byte[] Buff = new byte[mBufferLen];
                int l = 0;
                long Total = 0;

                do
                {
                    l = InStream.Read(Buff, 0, mBufferLen);

                    if (l == 0)
                        break;

                    Total += l;

                    // Progress here counts ciphertext bytes read, not plaintext bytes written.
                    Do_OnProgress(this, "Decrypting", Total, InStream.Length);

                    Crypt.Write(Buff, 0, l);
                } while (l != 0);

                // Decrypts the last block and strips the padding before the plaintext reaches
                // OutStream.
                Crypt.FlushFinalBlock();
                Do_OnStopped(this);
            }
            catch (Exception e)
            {
                Do_OnError(this, e);
            }
        }
        /// <summary>
        /// Compute the SHA1 hash of a file
        /// </summary>
        public string GetHash(string Filename)
        {
            byte[] buff;
            // The hash is computed directly from the file stream. BitConverter yields "AB-CD-…",
            // and removing dashes leaves 40 uppercase hex characters for the 20-byte SHA-1 digest.
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
            FileStream f = new FileStream(Filename, FileMode.Open, FileAccess.Read);
            buff = sha.ComputeHash(f);
            f.Close();
            f.Dispose();

            return BitConverter.ToString(buff).Replace("-", "");
        }
        #endregion
    }
}
