using System;
using System.IO;
using System.Security.Cryptography;
namespace MireRex.SSMSTools2019.DataAccess.Security
{
    /// <summary>
    /// Encrypts a file with a password and decrypts it back. The written file holds a random salt,
    /// the AES initialisation vector, the AES-256-CBC cipher text and an HMAC-SHA256 over all of
    /// these. The AES and HMAC keys are derived from the password and the salt with PBKDF2, so a
    /// wrong password fails the HMAC check and DecryptFile throws before it writes anything.
    /// </summary>
    public class Encrypter : IDisposable {
        private const int SALT_SIZE = 16;
        private const int IV_SIZE = 16;
        private const int KEY_SIZE = 32;
        private const int MAC_SIZE = 32;
        private const int ITERATIONS = 100000;
        private const int BUFFER_SIZE = 81920;
        private bool _isDisposed = false;
        public delegate void CryptographyStatusHandler(long CurrentBytesRed, long TotalBytes);
        /// <summary>
        /// Raised after each block of the plain file has been read and encrypted.
        /// </summary>
        public event CryptographyStatusHandler EncryptionStatus = null;
        /// <summary>
        /// Raised after each block of cipher text has been read and decrypted; TotalBytes counts
        /// only the cipher text, without salt, vector and HMAC.
        /// </summary>
        public event CryptographyStatusHandler DecryptionStatus = null;
        public bool IsDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }
        public void Dispose() {
            if (!IsDisposed) {
                EncryptionStatus = null;
                DecryptionStatus = null;
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        #region Encryption
        public void EncryptFile(string In, string Out, string Password) {
            FileStream inStream = null;
            FileStream outStream = null;
            Aes aes = null;
            HMACSHA256 hmac = null;
            try {
                byte[] salt = new byte[SALT_SIZE];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) { rng.GetBytes(salt); }
                byte[] aesKey, macKey;
                DeriveKeys(Password, salt, out aesKey, out macKey);
                aes = Aes.Create();
                aes.Key = aesKey;
                aes.GenerateIV();
                hmac = new HMACSHA256(macKey);
                inStream = File.OpenRead(In);
                outStream = new FileStream(Out, FileMode.Create, FileAccess.Write);
                outStream.Write(salt, 0, SALT_SIZE);
                outStream.Write(aes.IV, 0, IV_SIZE);
                hmac.TransformBlock(salt, 0, SALT_SIZE, null, 0);
                hmac.TransformBlock(aes.IV, 0, IV_SIZE, null, 0);
                using (ICryptoTransform encryptor = aes.CreateEncryptor()) {
                    // The cipher text passes through the HMAC on its way to the file.
                    CryptoStream macStream = new CryptoStream(outStream, hmac, CryptoStreamMode.Write);
                    CryptoStream cipherStream = new CryptoStream(macStream, encryptor, CryptoStreamMode.Write);
                    byte[] buffer = new byte[BUFFER_SIZE];
                    long total = inStream.Length, done = 0;
                    int read;
                    while ((read = inStream.Read(buffer, 0, buffer.Length)) > 0) {
                        cipherStream.Write(buffer, 0, read);
                        done += read;
                        EncryptionStatus?.Invoke(done, total);
                    }
                    // This writes the padded last block and finishes the HMAC; closing the stream
                    // would close the file before the HMAC is written.
                    cipherStream.FlushFinalBlock();
                }
                outStream.Write(hmac.Hash, 0, MAC_SIZE);
            } catch (Exception ex) { throw ex; } finally {
                if (inStream is object) inStream.Dispose();
                if (outStream is object) outStream.Dispose();
                if (aes is object) aes.Dispose();
                if (hmac is object) hmac.Dispose();
            }
        }
        #endregion
        #region Decryption
        /// <summary>
        /// Throws a CryptographicException when the password is wrong or the file is not one that
        /// EncryptFile wrote; Out is then not created.
        /// </summary>
        public void DecryptFile(string In, string Out, string Password) {
            FileStream inStream = null;
            FileStream outStream = null;
            Aes aes = null;
            try {
                inStream = File.OpenRead(In);
                long cipherLength = inStream.Length - SALT_SIZE - IV_SIZE - MAC_SIZE;
                if (cipherLength <= 0) throw new CryptographicException("The file is not an encrypted file.");
                byte[] salt = ReadExactly(inStream, SALT_SIZE);
                byte[] iv = ReadExactly(inStream, IV_SIZE);
                byte[] aesKey, macKey;
                DeriveKeys(Password, salt, out aesKey, out macKey);
                // First pass: check the HMAC over salt, vector and cipher text.
                byte[] computed;
                using (HMACSHA256 hmac = new HMACSHA256(macKey)) {
                    hmac.TransformBlock(salt, 0, SALT_SIZE, null, 0);
                    hmac.TransformBlock(iv, 0, IV_SIZE, null, 0);
                    byte[] buffer = new byte[BUFFER_SIZE];
                    long left = cipherLength;
                    while (left > 0) {
                        int read = inStream.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                        if (read <= 0) throw new EndOfStreamException();
                        hmac.TransformBlock(buffer, 0, read, null, 0);
                        left -= read;
                    }
                    hmac.TransformFinalBlock(new byte[0], 0, 0);
                    computed = hmac.Hash;
                }
                byte[] stored = ReadExactly(inStream, MAC_SIZE);
                int difference = 0;
                for (int i = 0; i < MAC_SIZE; i++) difference |= computed[i] ^ stored[i];
                if (difference != 0) throw new CryptographicException("The password is wrong or the file is damaged.");
                // Second pass: decrypt the cipher text into Out.
                inStream.Position = SALT_SIZE + IV_SIZE;
                aes = Aes.Create();
                aes.Key = aesKey;
                aes.IV = iv;
                outStream = new FileStream(Out, FileMode.Create, FileAccess.Write);
                using (ICryptoTransform decryptor = aes.CreateDecryptor()) {
                    CryptoStream plainStream = new CryptoStream(outStream, decryptor, CryptoStreamMode.Write);
                    byte[] buffer = new byte[BUFFER_SIZE];
                    long done = 0;
                    while (done < cipherLength) {
                        int read = inStream.Read(buffer, 0, (int)Math.Min(buffer.Length, cipherLength - done));
                        if (read <= 0) throw new EndOfStreamException();
                        plainStream.Write(buffer, 0, read);
                        done += read;
                        DecryptionStatus?.Invoke(done, cipherLength);
                    }
                    plainStream.FlushFinalBlock();
                }
            } catch (Exception ex) { throw ex; } finally {
                if (inStream is object) inStream.Dispose();
                if (outStream is object) outStream.Dispose();
                if (aes is object) aes.Dispose();
            }
        }
        #endregion
        #region Helpers
        private static void DeriveKeys(string Password, byte[] Salt, out byte[] AesKey, out byte[] MacKey) {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(Password ?? string.Empty, Salt, ITERATIONS, HashAlgorithmName.SHA256)) {
                AesKey = pbkdf2.GetBytes(KEY_SIZE);
                MacKey = pbkdf2.GetBytes(KEY_SIZE);
            }
        }
        private static byte[] ReadExactly(Stream Source, int Count) {
            byte[] ret = new byte[Count];
            int done = 0;
            while (done < Count) {
                int read = Source.Read(ret, done, Count - done);
                if (read <= 0) throw new EndOfStreamException();
                done += read;
            }
            return ret;
        }
        #endregion
    }
}
