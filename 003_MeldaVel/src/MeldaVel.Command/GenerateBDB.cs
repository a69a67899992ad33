/*
 * Builds the encrypted bdb part file and provides small byte and file helpers. SetBdbFile reads
 * the PDF, frames it and three strings as length-prefixed parts in memory, derives an AES key from
 * the caller's key with a fresh random salt, encrypts with a fresh IV, and writes header, salt, IV
 * and ciphertext in that order. Reading the file back requires reversing these steps with the same
 * key, iteration count and part order. Encrypt and Decrypt form a separate, keyless text round
 * trip.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MeldaVel.Command
{
    /// <summary>
    /// bdb 分文件的写出与文件读写工具
    /// 分文件格式：
    ///   "BDB1" | salt(16) | iv(16) | AES-256-CBC 密文
    ///   密钥 = PBKDF2-SHA256(调用方传入的 key, salt, 10000 次)
    ///   明文 = 四段 [int32 长度][内容]：pdf 字节、json、json2、extra（字符串为 UTF-8）
    /// </summary>
    public static class GenerateBDB
    {
        /// <summary>
        /// Any reader has to use the same header, salt length and iteration count; changing one of
        /// them makes files written with the old values unreadable.
        /// </summary>
        static readonly byte[] Magic = Encoding.ASCII.GetBytes("BDB1");
        const int SaltSize = 16;
        const int Iterations = 10000;

        // 把 pdf 和三段字符串打包加密写到 bdbPath
        public static bool SetBdbFile(string pdfPath, string bdbPath, string key, string json, string json2, string extra)
        {
            try
            {
                byte[] pdf = FileToByte(pdfPath);
                // A missing PDF or an empty key returns false before anything is written, so no
                // output file is created.
                if (pdf == null || string.IsNullOrEmpty(key))
                    return false;

                byte[] plain;
                // Each length is a 4-byte little-endian int from BinaryWriter; for example, a
                // 1000-byte PDF takes 1004 bytes, and an empty json takes 4 zero bytes, so null
                // and "" are written identically.
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    WritePart(bw, pdf);
                    WritePart(bw, Encoding.UTF8.GetBytes(json ?? ""));
                    WritePart(bw, Encoding.UTF8.GetBytes(json2 ?? ""));
                    WritePart(bw, Encoding.UTF8.GetBytes(extra ?? ""));
                    // Flush before ToArray so that every part is in the stream when it is copied.
                    bw.Flush();
                    plain = ms.ToArray();
                }

                // A new salt and IV on every call make identical inputs produce different files;
                // both are stored unencrypted so the key and the decryption can be repeated.
                byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
                // Asking for 32 bytes gives a 256-bit AES key.
                byte[] aesKey = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(key), salt, Iterations, HashAlgorithmName.SHA256, 32);
                byte[] cipher;
                byte[] iv;
                using (Aes aes = Aes.Create())
                {
                    aes.Key = aesKey;
                    aes.GenerateIV();
                    iv = aes.IV;
                    // EncryptCbc applies PKCS7 padding, which always adds 1 to 16 bytes; for
                    // example, a 1024-byte plaintext becomes 1040 bytes of ciphertext.
                    cipher = aes.EncryptCbc(plain, iv);
                }

                string dir = Path.GetDirectoryName(bdbPath);
                // A bare file name yields an empty directory, meaning the current folder, which
                // needs no creation.
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                // FileMode.Create truncates an existing file at bdbPath.
                using (FileStream fs = new FileStream(bdbPath, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(Magic, 0, Magic.Length);
                    fs.Write(salt, 0, salt.Length);
                    fs.Write(iv, 0, iv.Length);
                    fs.Write(cipher, 0, cipher.Length);
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception from reading, key derivation, encryption or writing is turned into
                // false.
                return false;
            }
        }

        static void WritePart(BinaryWriter bw, byte[] data)
        {
            bw.Write(data.Length);
            bw.Write(data);
        }

        // 读文件全部字节，文件不存在时返回 null
        public static byte[] FileToByte(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// Creates any missing folders, then writes the bytes, replacing an existing file.
        /// </summary>
        public static void ByteToFile(byte[] data, string path)
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllBytes(path, data);
        }

        // 校验信息的编码（.sn 文件）：调用方不传密钥，这里只做可逆编码 UTF-8 → Base64，不是加密
        public static string Encrypt(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }

        public static string Decrypt(string text)
        {
            // Trim drops surrounding whitespace such as a trailing newline read from a file; text
            // that is not valid Base64 throws FormatException.
            return Encoding.UTF8.GetString(Convert.FromBase64String((text ?? "").Trim()));
        }
    }
}
