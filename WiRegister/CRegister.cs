/*
 * Activates and deactivates a product licence through a SOAP serial service. Initial reads the
 * product name and version from a request XML in the user's application-data folder, and any saved
 * serial from WiRegister.wrf beside the program. DoRegister and DoUnRegister pick a server from
 * serverconfig.xml and ask it for an RSA key in XML form. They encrypt the machine details with
 * EncryptString and send them. A successful registration writes WiRegister.wrf and deletes the
 * request file, while a successful unregistration deletes WiRegister.wrf. The strAPName and
 * strVersion fields are shared by these calls, so they must be filled before a request is built.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Management;
using WiRegister.SNRegisterReference;

namespace WiRegister
{
    public class CRegister
    {
        /// <summary>
        /// Request file that Initial reads and DoRegister sends, then deletes after success; it is
        /// per user, unlike WiRegister.wrf, which lives in the program folder.
        /// </summary>
        public static string strFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorvoRa Pad", "DorvoRaPadRF.xml");

        /// <summary>
        /// Product name and version, filled by Initial or DoUnRegister and passed with every server
        /// call, so they are null until one of those runs.
        /// </summary>
        public string strAPName;
        public string strVersion;
        /// <summary>
        /// Serial read back from WiRegister.wrf by Initial; it stays null when no licence file
        /// exists.
        /// </summary>
        public string strSN;
        public string strDeviceID;

        public CRegister()
        {
        }

        /// <summary>
        /// Reads this machine's ID: the network card MACs that DoRegister sends with the serial.
        /// </summary>
        public void AutoDeviceID()
        {
            strDeviceID = GetNetCardMAC();
        }

        /// <summary>
        /// True when a licence is already installed, i.e. WiRegister.wrf lies beside the program.
        /// </summary>
        public bool Verify()
        {
            return File.Exists(AppDomain.CurrentDomain.BaseDirectory + "WiRegister.wrf");
        }

        public bool Initial()
        {
            // Without the request file nothing is read, and the fields keep their previous values.
            if (!File.Exists(strFile))
            {
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(strFile);
            // A missing AppName or Version node makes SelectSingleNode return null and the next
            // line throw; Initial has no catch, so the exception reaches the caller.
            XmlNode node = doc.SelectSingleNode("root/AppName");
            strAPName = node.InnerText;
            XmlNode nodeVersion = doc.SelectSingleNode("root/Version");
            strVersion = nodeVersion.InnerText;

            string strFileRegister = AppDomain.CurrentDomain.BaseDirectory + "WiRegister.wrf";
            // A missing licence file is not a failure: Initial still returns true and leaves strSN
            // unchanged.
            if (File.Exists(strFileRegister))
            {
                XmlDocument doc2 = new XmlDocument();
                doc2.Load(strFileRegister);
                XmlNode nodeSN = doc2.SelectSingleNode("root/sn");
                strSN = nodeSN.InnerText;
            }
            
            return true;
        }

        public string GetWebAddress(bool bTBserver)
        {
            string strAddress = "";
            try
            {
                // This local shadows the static strFile field and names serverconfig.xml in the
                // program folder.
                string strFile = AppDomain.CurrentDomain.BaseDirectory + "serverconfig.xml";

                XmlDocument doc = new XmlDocument();
                doc.Load(strFile);
                // Any failure, such as a missing file or node, ends in the catch and yields an
                // empty string, which DoRegister turns into code 2.
                if (bTBserver)
                {
                    XmlNode node = doc.SelectSingleNode("root/TBaddress");
                    strAddress = node.InnerText;
                }
                else
                {
                    XmlNode node = doc.SelectSingleNode("root/address");
                    strAddress = node.InnerText;
                }
            }
            catch (Exception)
            {
                return strAddress;
            }

            return strAddress;
        }

        /// <summary>
        /// Returns 0 on success, 1 when the server answers with an empty result, 2 when no server
        /// address or key is available, and -1 on any exception.
        /// </summary>
        public int DoRegister(string strNo)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(strFile);
                // Captures the request XML before MAC and SN are appended, so the server receives
                // both the unchanged request (encryptContent) and the augmented one
                // (validateContent).
                string xmlval = doc.OuterXml;

                XmlNode node = doc.SelectSingleNode("root");
                string strMac = GetNetCardMAC();
                XmlElement ele = doc.CreateElement("MAC");
                ele.InnerText = strMac;
                node.AppendChild(ele);
                XmlElement ele2 = doc.CreateElement("SN");
                ele2.InnerText = strNo;
                node.AppendChild(ele2);

                bool bTelmeNoService = false;
                // Only a 30-character serial starting with T selects the TBaddress server; a
                // 29-character serial starting with T, for example, still uses address.
                if (strNo.Length == 30)
                {
                    string strSNExt = strNo.Substring(0, 1);
                    if (strSNExt == "T")
                    {
                        bTelmeNoService = true;
                    }
                }
                string bindingName = "SerialServiceSoap";
                string strWebAdd = GetWebAddress(bTelmeNoService);
                if (string.IsNullOrEmpty(strWebAdd))
                {
                    return 2;
                }
                string strEndpointAddress = strWebAdd + "/services/serialservice.asmx";
                SerialServiceSoapClient proxy = new SerialServiceSoapClient(bindingName, strEndpointAddress);
                
                // EncryptString loads this reply as an RSA key with FromXmlString, so a reply that
                // does not parse throws and DoRegister returns -1.
                string strPassphrase = proxy.GetServerPassphrase(strAPName, strVersion);
                if (string.IsNullOrEmpty(strPassphrase))
                {
                    return 2;
                }

                string validateContent = EncryptString(doc.OuterXml, strPassphrase);
                string encryptContent = EncryptString(xmlval, strPassphrase);
                string strRet = proxy.RemoteRegisterApp(validateContent, encryptContent, strAPName, strVersion);
                if (string.IsNullOrEmpty(strRet))
                {
                    return 1;
                }

                // Builds WiRegister.wrf with the server reply in data, plus name, version and sn;
                // Initial reads sn back, and DoUnRegister reads name, version and sn.
                XmlDocument doc2 = new XmlDocument();
                XmlElement ele21 = doc2.CreateElement("root");
                doc2.AppendChild(ele21);
                XmlElement ele22 = doc2.CreateElement("data");
                ele22.InnerText = strRet;
                ele21.AppendChild(ele22);

                XmlElement ele23 = doc2.CreateElement("name");
                ele23.InnerText = strAPName;
                ele21.AppendChild(ele23);
                XmlElement ele231 = doc2.CreateElement("version");
                ele231.InnerText = strVersion;
                ele21.AppendChild(ele231);
                XmlElement ele24 = doc2.CreateElement("sn");
                ele24.InnerText = strNo;
                ele21.AppendChild(ele24);
                string strFileRegister = AppDomain.CurrentDomain.BaseDirectory + "WiRegister.wrf";
                doc2.Save(strFileRegister);

                // Deleting the request file makes later Initial calls return false.
                File.Delete(strFile);
            }
            catch (Exception)
            {
                return -1;
            }

            return 0;
        }

        public int DoUnRegister()
        {
            // Unregistration takes everything from the licence file, so it still works after the
            // request file is gone.
            string strFileRegister = AppDomain.CurrentDomain.BaseDirectory + "WiRegister.wrf";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(strFileRegister);
                XmlNode nodeName = doc.SelectSingleNode("root/name");
                strAPName = nodeName.InnerText;
                XmlNode nodeVersion = doc.SelectSingleNode("root/version");
                strVersion = nodeVersion.InnerText;
                XmlNode node = doc.SelectSingleNode("root/sn");
                string strSNNumber = node.InnerText;

                bool bTelmeNoService = false;
                if (strSNNumber.Length == 30)
                {
                    string strSNExt = strSNNumber.Substring(0, 1);
                    if (strSNExt == "T")
                    {
                        bTelmeNoService = true;
                    }
                }
                string bindingName = "SerialServiceSoap";
                string strWebAdd = GetWebAddress(bTelmeNoService);
                string strEndpointAddress = strWebAdd + "/services/serialservice.asmx";
                SerialServiceSoapClient proxy = new SerialServiceSoapClient(bindingName, strEndpointAddress);
                string strPassphrase = proxy.GetServerPassphrase(strAPName, strVersion);
                // GetRegInfo reads strAPName and strVersion, which the lines above refreshed from
                // the licence file.
                string validateXmlString = GetRegInfo(strSNNumber);
                string validateContent = EncryptString(validateXmlString, strPassphrase);
                bool successFlag = proxy.RemoteUnregisterApp(validateContent, strAPName, strVersion);
                // When the server refuses, the licence file stays and the method still returns 0;
                // Verify afterwards tells the two cases apart.
                if(successFlag)
                {
                    File.Delete(strFileRegister);
                }
            }
            catch(Exception)
            {
                // Any exception, including a missing or unreadable licence file, removes the
                // licence file locally before returning -1.
                File.Delete(strFileRegister);
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Builds the machine fingerprint sent on unregistration: the MAC list, the boot-disk
        /// serial, the product name, the version and the given serial. An unreadable MAC or disk ID
        /// is sent as an empty element.
        /// </summary>
        public string GetRegInfo(string strSN)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement ele = doc.CreateElement("root");
            doc.AppendChild(ele);

            XmlElement ele1 = doc.CreateElement("MAC");
            ele1.InnerText = GetNetCardMAC();
            ele.AppendChild(ele1);
            XmlElement ele2 = doc.CreateElement("HD");
            ele2.InnerText = GetHardDiskID();
            ele.AppendChild(ele2);
            XmlElement ele3 = doc.CreateElement("AppName");
            ele3.InnerText = strAPName;
            ele.AppendChild(ele3);
            XmlElement ele4 = doc.CreateElement("Version");
            ele4.InnerText = strVersion;
            ele.AppendChild(ele4);
            XmlElement ele5 = doc.CreateElement("SN");
            ele5.InnerText = strSN;
            ele.AppendChild(ele5);

            return doc.OuterXml;
        }

        /// <summary>
        /// Encrypts with OAEP padding in chunks, because one RSA block holds at most the key size
        /// in bytes minus 42 (OAEP with SHA-1). With a 1024-bit key, blocks are 128 bytes and
        /// chunks are 86 bytes. A 100-character string becomes 400 UTF-32 bytes, so times is 4 and
        /// five chunks of 86, 86, 86, 86 and 56 bytes are encrypted. Each 128-byte result becomes
        /// 172 Base64 characters, joined without separators.
        /// </summary>
        public string EncryptString(string p_inputString, string p_xmlString)
        {
            RSACryptoServiceProvider rcsp = new RSACryptoServiceProvider();
            rcsp.FromXmlString(p_xmlString);
            int key_size = rcsp.KeySize;
            int byte_encrypted = key_size / 8;
            byte[] data_to_encrypt = UTF32Encoding.UTF32.GetBytes(p_inputString);
            int readLen = byte_encrypted - 42;
            int dataLen = data_to_encrypt.Length;
            int times = dataLen / readLen;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i <= times; i++)
            {
                byte[] temp = new byte[dataLen - readLen * i > readLen ? readLen : dataLen - readLen * i];
                Buffer.BlockCopy(data_to_encrypt, readLen * i, temp, 0, temp.Length);
                //加密 
                byte[] encrypted = rcsp.Encrypt(temp, true);
                //反向 
                Array.Reverse(encrypted);
                // Bytes are reversed before encoding, and DecryptString reverses them back before
                // decrypting, so the two methods must change together.
                sb.Append(Convert.ToBase64String(encrypted));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Splits the input into fixed-length Base64 pieces, one per RSA block, and needs a private
        /// key in xmlString. For a 1024-bit key, 128 % 3 is 2, so each piece is 42 * 4 + 4 = 172
        /// characters; for a 2048-bit key, 256 % 3 is 1, giving 344.
        /// </summary>
        public string DecryptString(string inputString, string xmlString)
        {
            RSACryptoServiceProvider rcsp = new RSACryptoServiceProvider();
            rcsp.FromXmlString(xmlString);//再从xmlString中解析密钥 
            //解密 
            int keySize = rcsp.KeySize;
            int _encryptStringLength = keySize / 8 % 3 != 0 ? (keySize / 8 / 3) * 4 + 4 : (keySize / 8 / 3) * 4;
            // Characters left over after the last whole piece are ignored.
            int times = inputString.Length / _encryptStringLength;
            ArrayList al = new ArrayList();
            for (int i = 0; i < times; i++)
            {
                byte[] buf = Convert.FromBase64String(inputString.Substring(_encryptStringLength * i, _encryptStringLength));
                Array.Reverse(buf);
                //解密 
                al.AddRange(rcsp.Decrypt(buf, true));
            }

            // Decrypted chunks are joined as bytes before decoding, so a UTF-32 character split
            // across two chunks (86 is not a multiple of 4) is rebuilt correctly.
            return UTF32Encoding.UTF32.GetString(al.ToArray(Type.GetType("System.Byte")) as byte[]);
        }

        /// <summary>
        /// Concatenates the MACAddress of every IP-enabled adapter in WMI enumeration order with no
        /// separator, so adding or disabling an adapter changes the result.
        /// </summary>
        public static string GetNetCardMAC()
        {
            try
            {
                string str = "";

                //获取所有网卡信息
                ManagementClass mgmt = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mgmt.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"])
                    {
                        str += mo["MACAddress"].ToString();
                    }
                }

                return str;
            }
            catch//当用户没有较高权限时，由于无查询权限会抛出异常 
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the ProcessorId of the first processor WMI lists, null when none is listed, and
        /// an empty string on any exception.
        /// </summary>
        public static string GetCPUID()
        {
            try
            {
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                string strCpuID = null;
                foreach (ManagementObject mo in moc)
                {
                    strCpuID = mo.Properties["ProcessorId"].Value.ToString();
                    break;
                }

                return strCpuID;
            }
            catch//当用户没有较高权限时，由于无查询权限会抛出异常 
            {
                return "";
            }
        }

        private static string GetHardDiskID()
        {
            try
            {
                //引导硬盘索引
                string bootdisk = "0";
                // Keeps the DiskIndex of the last bootable partition found; when none is found,
                // disk index 0 is assumed.
                ManagementObjectSearcher objvasearcher = new ManagementObjectSearcher("SELECT DiskIndex FROM Win32_DiskPartition WHERE Bootable = TRUE");
                foreach (ManagementObject module in objvasearcher.Get())
                {
                    bootdisk = module.GetPropertyValue("DiskIndex").ToString();
                }

                ManagementClass mc = new ManagementClass("Win32_DiskDrive");
                ManagementObjectCollection moc = mc.GetInstances();
                string strHardDiskID = "";
                // Returns the trimmed serial of the drive whose Index matches, or an empty string
                // when no drive matches.
                foreach (ManagementObject mo in moc)
                {
                    string hardindex = mo["Index"].ToString();
                        
                    //匹配上引导磁盘索引后退出查询磁盘号
                    if (hardindex == bootdisk)
                    {
                        strHardDiskID = mo["SerialNumber"].ToString().Trim();
                        break;
                    }
                }

                return strHardDiskID;
            }
            catch(Exception)//当用户没有较高权限时，由于无查询权限会抛出异常 
            {
                return "";
            }
        }
    }
}
