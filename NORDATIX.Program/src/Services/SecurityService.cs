/*
 * Stores objects as AES-encrypted XML and reads them back. SerializeAndEncrypt turns the object
 * into XML text and writes the encrypted bytes. DeserializeAndDecrypt reverses this, resets the
 * XML declaration and rewrites two NodeType values before handing the text to
 * SettingService.Deserialize. Both directions take the key from the embedded resource named at
 * construction, which is read again on every call.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Xml.Serialization;

namespace NORDATIX.Program.Services
{
    internal class SecurityService
    {
        /// <summary>
        /// Name of an embedded resource, not the key itself; GetKey resolves it through
        /// ResourceService.
        /// </summary>
        private string _keyName;
        private const string _xmlHeaderError = "<?xml version=\"1.0\" ";
        private const string _xmlSeparator = "encoding=\"utf-";
        public SecurityService(string keyName)
        {
            _keyName = keyName;
        }

        public void SerializeAndEncrypt<T>(string pathToFileSaving, T obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                // XML produced through a StringWriter declares encoding utf-16, even though
                // Encrypt stores the text as UTF-8 bytes.
                serializer.Serialize(writer, obj); //To get xml
                var text = writer.ToString();
                byte[] encryptedData = Encrypt(text);
                File.WriteAllBytes(pathToFileSaving, encryptedData);
            }
        }

        /// <summary>
        /// A missing file throws FileNotFoundException to the caller. Any later failure in reading,
        /// decrypting or parsing is shown in a message and default(T) is returned, which is null
        /// for reference types.
        /// </summary>
        public T DeserializeAndDecrypt<T>(string pathToFileSaving)
        {
            if (!File.Exists(pathToFileSaving))
            {
                throw new FileNotFoundException($"File not found at path: {pathToFileSaving}");
            }
            try
            {
                var encryptedData = File.ReadAllBytes(pathToFileSaving);
                string xmlString = Decrypt(encryptedData);
                return SettingService.Deserialize<T>(UpdateXMLString(xmlString));
            }
            catch (Exception ex)
            {
                CommonViewService.ShowMessage(ex.Message);
            }
            return default(T);
        }

        /// <summary>
        /// Replaces everything before the first encoding="utf- with the fixed header and rejoins
        /// the rest unchanged, so later occurrences of the separator survive. If the separator
        /// never occurs, the whole text is replaced by the header alone.
        /// </summary>
        private string UpdateXMLString(string beforeXML)
        {
            string[] splittedXML = beforeXML.Split(new string[] { _xmlSeparator }, StringSplitOptions.None);
            splittedXML[0] = _xmlHeaderError;
            var newXML = string.Join(_xmlSeparator, splittedXML);

            // Each literal replacement turns a CAD-specific NodeType into Loaded and adds a
            // CADType element holding the former value. Matching is exact text, so different
            // spacing or attributes on the element are not rewritten.
            newXML = newXML
                .Replace("<NodeType>Revit</NodeType>", "<NodeType>Loaded</NodeType>\n<CADType>Revit</CADType>")
                .Replace("<NodeType>Nanocad</NodeType>", "<NodeType>Loaded</NodeType>\n<CADType>Nanocad</CADType>");

            return newXML;
        }

        private byte[] Encrypt(string data)
        {
            using (var aes = Aes.Create())
            {
                // The key is the UTF-8 bytes of the resource text, so that text must be 16, 24 or
                // 32 bytes long, or setting Key throws.
                aes.Key = System.Text.Encoding.UTF8.GetBytes(GetKey());
                aes.GenerateIV();

                using (var ms = new MemoryStream())
                {
                    // The inner usings close the CryptoStream before ToArray, which flushes the
                    // final padded block into the buffer.
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (var sw = new StreamWriter(cs, System.Text.Encoding.UTF8))
                    {
                        sw.Write(data);
                    }
                    return ms.ToArray();
                }
            }
        }

        private string Decrypt(byte[] fileData)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = System.Text.Encoding.UTF8.GetBytes(GetKey());
                aes.GenerateIV();

                using (var ms = new MemoryStream(fileData))
                using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var sr = new StreamReader(cs, System.Text.Encoding.UTF8))
                {
                    // Reads the decrypted stream as UTF-8 text, matching the writer in Encrypt.
                    return sr.ReadToEnd();
                }
            }
        }
        private string GetKey()
        {
            // Loads the key resource anew on every encrypt or decrypt.
            return ResourceService.GetResourceContent(_keyName);
        }
    }
}
