/*
 * Encrypts and decrypts text with Triple DES under a key and IV held as Base64 strings. Plaintext
 * is UTF-8 and ciphertext is Base64. Both methods reload key, IV, mode and padding into the one
 * provider on every call, so Key and IV property changes apply on the next call. The settings in
 * the two methods must stay identical for a value to round-trip. DBclass decrypts its configured
 * user ID and password with DecryptString.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace _3DES
{
    public class TripleDesEncrypt
    {
        /// <summary>
        /// 3DES Key
        /// </summary>
        private string sKey = "g/c8z1Y8DHquo812/+wdnH5J3UdKrH8i";
        /// <summary>
        /// 3DES IV
        /// </summary>
        private string sIV = "9p7HnPO1xkw=";
        /// <summary>
        /// provider
        /// </summary>
        private SymmetricAlgorithm mCSP;

        /// <summary>
        /// 构造方法
        /// </summary>
        public TripleDesEncrypt()
        {
            // Configured by each method call, not here.
            mCSP = new TripleDESCryptoServiceProvider();
        }
        #region 属性

        /// <summary>
        /// 密匙
        /// </summary>
        public string Key
        {
            get
            {
                return sKey;
            }
            set
            {
                sKey = value;
            }
        }

        /// <summary>
        /// 初始化向量
        /// </summary>
        public string IV
        {
            get
            {
                return sIV;
            }
            set
            {
                sIV = value;
            }
        }
        #endregion
        #region 方法列表

        /// <summary>
        /// 加密操作
        /// </summary>
        /// <param name="Value">要加密的字符串</param>
        /// <returns>加密后的字符串</returns>
        public string EncryptString(string Value)
        {
            //生成提供者
            mCSP.Key = Convert.FromBase64String(sKey);
            mCSP.IV = Convert.FromBase64String(sIV);
            //使用的模式值为Electronic Codebook (ECB未处理)
            mCSP.Mode = CipherMode.ECB;
            // PKCS7 always pads to whole 8-byte blocks, so a 5-byte input becomes one block, or 12
            // Base64 characters.
            mCSP.Padding = PaddingMode.PKCS7;
            //生成编码器
            ICryptoTransform ct = mCSP.CreateEncryptor(mCSP.Key, mCSP.IV);
            //加密
            byte[] byt = Encoding.UTF8.GetBytes(Value);

            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
            cs.Write(byt, 0, byt.Length);
            // Writes the padded final block, without which the output would be incomplete.
            cs.FlushFinalBlock();
            // ToArray still works after the CryptoStream closes the MemoryStream.
            cs.Close();
            //返回加密后的字符串
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// 解密操作
        /// </summary>
        /// <param name="Value">要解密的字符串</param>
        /// <returns>解密后的字符串</returns>
        public string DecryptString(string Value)
        {
            //生成提供者
            mCSP.Key = Convert.FromBase64String(sKey);
            mCSP.IV = Convert.FromBase64String(sIV);
            //使用的模式值为Electronic Codebook (ECB未处理)
            mCSP.Mode = CipherMode.ECB;
            mCSP.Padding = PaddingMode.PKCS7;

            //生成编码器
            ICryptoTransform ct = mCSP.CreateDecryptor(mCSP.Key, mCSP.IV);
            //解密
            byte[] byt = Convert.FromBase64String(Value);
            // Value must be Base64 from EncryptString under the same key; invalid Base64 throws
            // FormatException.
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
            cs.Write(byt, 0, byt.Length);
            cs.FlushFinalBlock();
            cs.Close();
            //返回解密后的字符串
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        #endregion
    }
}
