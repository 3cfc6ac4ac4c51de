/*
 * Keeps a value of type T only in encoded form. The value is turned into text, and each UTF-8 byte
 * is stored as a filler byte followed by 128 minus that byte. The result is Base64-encoded.
 * Reading Value reverses these steps and converts the text back to T.
 */
using System;
using System.Text;
using UnityEngine;

namespace IapExtension
{
    public class EncryptedData<T>
    {
        /// <summary>
        /// Null here stands for default(T), since Encrypt returns null for null or empty text.
        /// </summary>
        private string _encryptedValue;

        public EncryptedData()
        {
            Value = default(T);
        }
        
        public EncryptedData(T rawValue)
        {
            Value = rawValue;
        }

        /// <summary>
        /// 使用EncryptedData的时候建议专门使用此构造函数
        /// 防止加载数据源的时候进行多次加密解密操作
        /// </summary>
        public EncryptedData(string securedValue, bool licenseFix)
        {
            EncryptedString = securedValue;
        }

        public T Value
        {
            get
            {
                return Decrypt(_encryptedValue);
            }
            set
            {
                _encryptedValue = Encrypt(value);
            }
        }

        public string EncryptedString
        {
            get
            {
                return _encryptedValue;
            }
            set
            {
                // The decoded result is thrown away; the call is there so that malformed Base64
                // throws before the field is replaced.
                Decrypt(value);
                _encryptedValue = value;
            }
        }

        private string Encrypt(T plainValue)
        {
            if (plainValue == null)
            {
                return null;
            }

            var plainText = plainValue.ToString();
            if (string.IsNullOrEmpty(plainText))
            {
                // An empty ToString result is stored as null, so an empty string reads back as
                // null rather than "".
                return null;   
            }

            var bytes = Encoding.UTF8.GetBytes(plainText);

            var encrypted = new byte[bytes.Length*2];
            for (var i = 0; i < encrypted.Length; i++)
            {
                if (i%2 == 1)
                {
                    // The byte cast wraps modulo 256, so every byte survives the round trip. For
                    // example, 65 is stored as 63 and 228 as 156; decoding gives 128-63=65 and
                    // 128-156=-28, which wraps back to 228.
                    encrypted[i] = (byte) (128 - bytes[i/2]);
                }
                else
                {
                    // Even slots hold the current millisecond modulo 128 (0 to 127). Decrypt
                    // ignores them, so the same value can encode to different strings.
                    encrypted[i] = (byte) (DateTime.Now.Millisecond%128);
                }
            }

            Array.Clear(bytes, 0, bytes.Length);

            var encryptedValue = Convert.ToBase64String(encrypted);
            Array.Clear(encrypted, 0, encrypted.Length);

            return encryptedValue;
        }

        private T Decrypt(string encryptedValue)
        {
            if (string.IsNullOrEmpty(encryptedValue))
            {
                encryptedValue = null;
				return default(T);
            }

            var encrypedBytes = Convert.FromBase64String(encryptedValue);

            encryptedValue = null;

            var rawBytes = new byte[encrypedBytes.Length/2];
            for (var i = 0; i < encrypedBytes.Length; i++)
            {
                if (i%2 == 1)
                {
                    rawBytes[i/2] = (byte) (128 - encrypedBytes[i]);
                }
            }

            Array.Clear(encrypedBytes, 0, encrypedBytes.Length);

            var plainText = Encoding.UTF8.GetString(rawBytes);

            Array.Clear(rawBytes, 0, rawBytes.Length);

            try
            {
                // If the conversion fails, for example when T is int and the text is not a number,
                // the exception is logged and default(T) is returned.
                return (T)Convert.ChangeType(plainText, typeof(T));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return default(T);
            }
        }
    }
}
