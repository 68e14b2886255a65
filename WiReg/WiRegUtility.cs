/*
 * Checks a machine-bound registration file and builds the request that an external register
 * program consumes. Initialize stores the key container name, app and project identity, key folder
 * and delete flag in static fields that later calls read, so it must run first. CheckRegInfo
 * copies the registration file from the WiRegister subfolder to TEMP, reads root/data, and
 * decrypts it with the key pair from the named machine key container. It then checks hardware IDs,
 * project name and version, and the validity period, and keeps the RuntimeKey text on success.
 * DoRegister saves an XML of hardware IDs, identity, UTC time and the public key, then starts
 * WiRegister.exe with that file's path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Management;
using System.IO;
using System.Xml;
using WiLogWriter;
using System.Diagnostics;
namespace WiReg
{

    public static class WiRegUtility
    {
        /// <summary>
        /// Name of the machine key store container that both DecryptSignContext and GetRSAPublicKey
        /// open; it stays empty until Initialize sets it.
        /// </summary>
        private static string RsaKeyContainer = "";
        public static readonly string Reg_File = "WiRegister.wrf";

        public static readonly string Reg_XML_File = "WiRegisterRF.xml";
        public static string RegAP_Name = "";
        public static string Reg_Version = "";
        public static string PI_Name = "";
        public static string PI_Version = "";
        /// <summary>
        /// Set only by ValidSignFile after every check passes and a RuntimeKey node exists; it is
        /// never cleared, so a later failed check leaves the earlier value in place.
        /// </summary>
        private static string AppRuntimeKey = "";

        //expand your mask whatever you want
        private static int REG_CPU = 0x01;
        /// <summary>
        /// Bit flags combined into nMask for GetRegInfo and CheckRegInfo; for example 0x01 | 0x04 =
        /// 5 selects CPU and MAC, and the 0x02 bit adds the disk serial.
        /// </summary>
        private static int REG_HD = 0x02;
        private static int REG_MAC = 0x04;

        /// <summary>
        /// Base folder for the WiRegister subfolder; an empty value makes GetSignFileInAppPath use
        /// the application base directory instead.
        /// </summary>
        private static string _KeyFilePath = "";
        /// <summary>
        /// When true, a registration file that decrypts but fails validation is deleted from both
        /// the app folder and TEMP.
        /// </summary>
        private static bool _IsDelete = true;

        /// <summary>
        /// Only assigns the static fields and always returns true; calling it again simply replaces
        /// the earlier settings.
        /// </summary>
        public static bool Initialize(string keyContainer, string regAppName, string regAppVersion, string projectName, string projectVersion, string keyFilePath = "",bool isDelete = true)
        {
            RsaKeyContainer = keyContainer;
            RegAP_Name = regAppName;
            Reg_Version = regAppVersion;
            PI_Name = projectName;
            PI_Version = projectVersion;
            _KeyFilePath = keyFilePath;
            _IsDelete = isDelete;
            return true;
        }
        public static bool UnInitialize()
        {
            return true;
        }
        public static String GetKeyValue()
        {
            return AppRuntimeKey;
        }

        

        /// <summary>
        /// 获取本机MAC
        /// </summary>
        /// <returns></returns>
        private static string GetNetCardMAC()
        {
            // Joins the MAC of each IP-enabled adapter with '|' in WMI enumeration order, for
            // example "A|B" for two adapters; any exception discards the partial result and
            // returns "".
            try
            {
                string strMac = "";
                int cnt = 0;
                ManagementClass cimobject = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = cimobject.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // A null IPEnabled value makes this cast throw, which the catch turns into an
                    // empty result.
                    if ((bool)mo["IPEnabled"])
                    {
                        if (cnt > 0)
                            strMac += "|";
                        strMac += mo["MACAddress"].ToString();
                        cnt++;
                    }
                }
                return strMac;
            }
            catch (Exception ex)
            {
                WriterLogs.WriteLogToTxt("MAC", RegAP_Name, Reg_Version, 1, ex.Message);
                return "";
            }
        }

        /// <summary>
        /// 获取CPU号
        /// </summary>
        /// <returns></returns>
        private static string GetCPUID()
        {
            // Only the first Win32_Processor instance is read; with no instances the result stays
            // "", and a null ProcessorId throws and is logged.
            try
            {
                //获取CPU序列号代码定义
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                String strCpuID = "";
                foreach (ManagementObject mo in moc)
                {
                    strCpuID = mo.Properties["ProcessorId"].Value.ToString();
                    break;
                }

                return strCpuID;
            }
            catch (Exception ex)
            {
                WriterLogs.WriteLogToTxt("CPU", RegAP_Name, Reg_Version, 1, ex.Message);
                return "";
            }
        }

        /// <summary>
        /// 获取硬盘ID
        /// </summary>
        /// <returns></returns>
        private static string GetHardDiskID()
        {
            // Finds the DiskIndex of a bootable partition, where the last one enumerated wins and
            // "0" is the default when none is found, then returns the trimmed serial of the drive
            // with that Index, or "" if no drive matches.
            try
            {
                //Get first disk device
                string indexdev = "0";
                ManagementObjectSearcher driveID = new ManagementObjectSearcher("SELECT DiskIndex FROM Win32_DiskPartition WHERE Bootable = TRUE");
                foreach (ManagementObject devInfo in driveID.Get())
                {
                    indexdev = devInfo.GetPropertyValue("DiskIndex").ToString();
                }

                //read disk SN info
                ManagementClass cimobject = new ManagementClass("Win32_DiskDrive");
                ManagementObjectCollection moc = cimobject.GetInstances();

                String HDid = "";
                foreach (ManagementObject mo in moc)
                {
                    string diskindex = mo["Index"].ToString();
                    if (diskindex == indexdev)
                    {
                        HDid = mo["SerialNumber"].ToString().Trim();
                        break;
                    }
                }

                return HDid;
            }
            catch (Exception ex)
            {
                WriterLogs.WriteLogToTxt("Disk", RegAP_Name, Reg_Version, 1, ex.Message);
                return "";
            }
        }

        private static string GetSaveDataDirectory()
        {
            string SignDataDir = "";
            SignDataDir = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Adds a backslash only when the path lacks one; an empty path gives LastIndexOf -1,
            // which equals Length - 1, so "WiRegister" is appended with no separator.
            if (SignDataDir.LastIndexOf("\\") == (SignDataDir.Length - 1))
            {
                SignDataDir += "WiRegister";
            }
            else
            {
                SignDataDir += "\\WiRegister";
            }
            if (!Directory.Exists(SignDataDir))
            {
                // Created here so that GetRegInfoXml can save into the folder without checking
                // first.
                Directory.CreateDirectory(SignDataDir);
            }

            return SignDataDir;
        }
        /// <summary>
        /// Always returns a folder path ending in a backslash, so callers append "WiRegister.wrf"
        /// or "WiRegister.exe" directly.
        /// </summary>
        private static string GetSignFileInAppPath()
        {
            string SignDir = _KeyFilePath;

            if (SignDir == "")
            {
                SignDir = AppDomain.CurrentDomain.BaseDirectory;
            }

            if (SignDir.LastIndexOf("\\") == (SignDir.Length - 1))
            {
                SignDir += "WiRegister\\";
            }
            else
            {
                SignDir += "\\WiRegister\\";
            }

            return SignDir;
        }
        private static string GetSignFileBackup()
        {
            // The TEMP copy is the one CheckRegInfo actually reads and parses.
            string backupfile = System.Environment.GetEnvironmentVariable("TEMP") + "\\" + Reg_File;
            return backupfile;
        }
        /// <summary>
        /// Mirrors the app-folder file into TEMP, overwriting any copy there; when the source is
        /// gone, the TEMP copy is deleted so a copy left from an earlier run is not validated.
        /// </summary>
        private static void BackupFiles()
        {
            string signfile1 = GetSignFileInAppPath() + Reg_File;
            string signfile2 = GetSignFileBackup();
            if (File.Exists(signfile1))
            {
                File.Copy(signfile1, signfile2, true);
            }
            else
            {
                if (File.Exists(signfile2))
                {
                    File.Delete(signfile2);
                }
            }
        }
        /// <summary>
        /// Any exception along the way (a missing root/data node, a decryption failure, bad XML, an
        /// unparsable period) is logged as "CRI" and returns false without deleting files; only a
        /// clean validation failure can trigger RemoveSignFile.
        /// </summary>
        public static bool CheckRegInfo(int nMask)
        {
            bool bret = false;

            BackupFiles();
            string signfile2 = GetSignFileBackup();
            
            if (!File.Exists(signfile2))
            {
                return false;
            }

            try
            {
                XmlDocument mydoc = new XmlDocument();
                mydoc.Load(signfile2);
                XmlNode mynode = mydoc.SelectSingleNode("root/data");
                string strRsaContext = mynode.InnerText;

                // The root/data text is expected to be the block-wise Base64 RSA ciphertext that
                // DecryptString splits.
                string signcontext = DecryptSignContext(strRsaContext);

                bret = ValidSignFile(signcontext, nMask);                

                if (!bret && _IsDelete)
                {
                    RemoveSignFile();
                }
            }
            catch (Exception ex)
            {
                WriterLogs.WriteLogToTxt("CRI", RegAP_Name, Reg_Version, 2, ex.Message);
                return false;
            }

            return bret;
        }
        /// <summary>
        /// Opens the named container in the machine key store, exports the full key pair as XML
        /// including private parameters, and hands it to DecryptString. If the container does not
        /// exist, the provider creates a new key pair, and that key cannot decrypt data made for
        /// another key.
        /// </summary>
        private static string DecryptSignContext(string strRsaContext)
        {
            string signcontext = "";
            RSACryptoServiceProvider DecryptRSAProvider;

            string keyname = RsaKeyContainer;
            CspParameters param = new CspParameters();
            param.KeyContainerName = keyname;
            //判断当前应用是应该存放在当前机器还是当前用户（默认 CurrentUser）
            param.Flags = CspProviderFlags.UseMachineKeyStore;

            //添加访问权限
            CryptoKeySecurity security = new CryptoKeySecurity();
            //everyone用户
            SecurityIdentifier Identifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // The container gets an access rule granting the World SID full control.
            security.AddAccessRule(new CryptoKeyAccessRule(Identifier, CryptoKeyRights.FullControl, AccessControlType.Allow));
            param.CryptoKeySecurity = security;

            DecryptRSAProvider = new RSACryptoServiceProvider(param);
            string PrivateKey = DecryptRSAProvider.ToXmlString(true);
            DecryptRSAProvider.Dispose();
            
            //procduce plain context
            signcontext = DecryptString(strRsaContext, PrivateKey);
            return signcontext;
        }
        /// <summary>
        /// Runs the checks in a fixed order (machine IDs, product, period); the first failure logs
        /// its tag and returns false, so later checks are skipped. A RuntimeKey node is optional.
        /// </summary>
        private static bool ValidSignFile(string signcontext, int nMask)
        {
            XmlDocument tempdoc = new XmlDocument();
            tempdoc.LoadXml(signcontext);

            if (!ValidMachineSign( tempdoc, nMask ))
            {
                WriterLogs.WriteLogToTxt("VSF", RegAP_Name, Reg_Version, 1, "Serial");
                return false;
            }
            if (!ValidProductVersion(tempdoc) )
            {
                WriterLogs.WriteLogToTxt("VSF", RegAP_Name, Reg_Version, 1, "Product");
                return false;
            }
            if( !ValidSignPeriod(tempdoc) )
            {
                WriterLogs.WriteLogToTxt("VSF", RegAP_Name, Reg_Version, 1, "Date");
                return false;
            }

            XmlNode rtNode = tempdoc.SelectSingleNode("root/RuntimeKey");
            if (rtNode != null)
            {
                AppRuntimeKey = rtNode.InnerText;
            }
            return true;
        }

        //检查网卡是否正确
        public static bool CheckNetCardMAC(string macarray)
        {
            // Matches by substring against the stored '|' list, so one current adapter MAC found
            // anywhere in it is enough. Unlike GetNetCardMAC this does not filter on IPEnabled,
            // and an adapter with a null MACAddress throws, ending the scan with false unless a
            // match came first.
            bool bRet = false;
            try
            {
                ManagementClass cimobject = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = cimobject.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (macarray.Contains(mo["MACAddress"].ToString()))
                    {
                        bRet = true;
                        break;
                    }
                }
            }
            catch { }

            return bRet;
        }

        private static bool ValidMachineSign(XmlDocument xmlDoc, int nMask)
        {
            // Combines the selected checks with OR: with nMask = 3, a different CPU but a matching
            // disk serial still passes. A mask with none of the three bits returns false.
            bool bRet = false;

            if ((nMask & REG_CPU) > 0)
            {
                string cpuid = GetCPUID();
                XmlNode xmln1 = xmlDoc.SelectSingleNode("root/CPU");
                if (xmln1 != null && cpuid == xmln1.InnerText)
                {
                    bRet = true;
                }
            }

            if ((nMask & REG_HD) > 0)
            {
                string diskid = GetHardDiskID();
                XmlNode xmln2 = xmlDoc.SelectSingleNode("root/HD");
                if (xmln2 != null && diskid == xmln2.InnerText)
                {
                    bRet = true;
                }
            }

            if ((nMask & REG_MAC) > 0)
            {
                XmlNode xmln3 = xmlDoc.SelectSingleNode("root/MAC");
                if (xmln3 != null && CheckNetCardMAC(xmln3.InnerText))
                {
                    bRet = true;
                }
            }

            return bRet;

        }
        /// <summary>
        /// Both values must exactly equal the case-sensitive strings given to Initialize; a missing
        /// node fails the check.
        /// </summary>
        private static bool ValidProductVersion(XmlDocument xmlDoc)
        {
            XmlNode xmlpiName = xmlDoc.SelectSingleNode("root/PIName");
            if (xmlpiName == null || xmlpiName.InnerText != PI_Name)
            {
                return false;
            }

            XmlNode xmlpiVersion = xmlDoc.SelectSingleNode("root/PIVersion");
            if (xmlpiVersion == null || xmlpiVersion.InnerText != PI_Version)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Expects the "yyyyMMdd-HHmmss" layout that GetRegInfoXml writes; a parse failure leaves
        /// DateTime.MinValue.
        /// </summary>
        private static DateTime FormatDateTime(string datestr)
        {
            DateTime datetime;
            DateTime.TryParseExact(datestr, "yyyyMMdd-HHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out datetime);
            return datetime;
        }
        /// <summary>
        /// The window runs from range hours before start to days days plus range hours after it,
        /// with both ends exclusive, and is compared with UtcNow. For days = 30 and range = 12 it
        /// spans 30.5 days after start plus 12 hours before. A MinValue start makes
        /// AddHours(-range) throw when range &gt; 0.
        /// </summary>
        private static bool DateTimeInPeriod(DateTime start, int days, int range = 0)
        {
            DateTime beginTime = start.AddHours(-range);
            DateTime endTime = start.AddDays(days).AddHours(range);

            if (DateTime.Compare(beginTime, DateTime.UtcNow) < 0)
            {
                if (DateTime.Compare(DateTime.UtcNow, endTime) < 0)
                {
                    return true;
                }
            }
            return false;
        }

        //检查注册文件时间段是否有效
        private static bool ValidSignPeriod(XmlDocument xmlDoc)
        {
            // With no StartTime node the file never expires. A StartTime node that is empty, or a
            // missing or empty TimePeriod, fails the check, and a non-numeric TimePeriod makes
            // Convert.ToInt32 throw.
            bool bRet = false;

            XmlNode xmlStartTime = xmlDoc.SelectSingleNode("root/StartTime");
            if (xmlStartTime != null)
            {
                if (!String.IsNullOrEmpty(xmlStartTime.InnerText))
                {
                    XmlNode xmlTimePeriod = xmlDoc.SelectSingleNode("root/TimePeriod");
                    if ( xmlTimePeriod != null && !string.IsNullOrEmpty(xmlTimePeriod.InnerText) )
                    {
                        // StartTime gets a 12-hour tolerance on both sides of the window.
                        if (DateTimeInPeriod(FormatDateTime(xmlStartTime.InnerText), Convert.ToInt32(xmlTimePeriod.InnerText), 12))
                        {
                            bRet = true;
                        }
                        else
                        {
                            // Fallback: the same number of days counted from LocalTime, with no
                            // tolerance; a pass here is logged as "Local".
                            XmlNode xmlLocaltime = xmlDoc.SelectSingleNode("root/LocalTime");
                            if (xmlLocaltime != null && !string.IsNullOrEmpty(xmlLocaltime.InnerText))
                            {
                                if (DateTimeInPeriod(FormatDateTime(xmlLocaltime.InnerText), Convert.ToInt32(xmlTimePeriod.InnerText), 0))
                                {
                                    WriterLogs.WriteLogToTxt("VSP", RegAP_Name, Reg_Version, 0, "Local");
                                    bRet = true;
                                }
                            }                            
                        }
                    }
                }
            }
            else
            {
                bRet = true;
            }
            return bRet;
        }
        /// <summary>
        /// Deletes both the app-folder file and the TEMP copy; errors are logged at level 2 and not
        /// rethrown, so CheckRegInfo still returns its result.
        /// </summary>
        private static void RemoveSignFile()
        {
            string signfile1 = GetSignFileInAppPath() + Reg_File;
            string signfile2 = GetSignFileBackup();

            try
            {
                if (File.Exists(signfile1))
                {
                    WriterLogs.WriteLogToTxt("RSF", RegAP_Name, Reg_Version, 0, "Del");
                    File.Delete(signfile1);
                }
                if (File.Exists(signfile2))
                {
                    File.Delete(signfile2);
                }
            }
            catch (Exception ex)
            {
                WriterLogs.WriteLogToTxt("RSF", RegAP_Name, Reg_Version, 2, ex.Message);
            }
        }
        /// <summary>
        /// 获取注册信息
        /// </summary>
        /// <returns></returns>
        public static string GetRegInfo(int nMask)
        {
            // Builds only an in-memory XML string and saves nothing; selected elements appear in
            // CPU, HD, MAC order, and nMask 0 yields only the empty root element.
            string slicense = "";

            XmlDocument mydoc = new XmlDocument();
            XmlElement xml_root = mydoc.CreateElement("root");
            mydoc.AppendChild(xml_root);


            if ((nMask & REG_CPU) > 0)
            {
                XmlElement xml_CPU = mydoc.CreateElement("CPU");
                xml_CPU.InnerText = GetCPUID();
                xml_root.AppendChild(xml_CPU);
            }

            if ((nMask & REG_HD) > 0)
            {
                XmlElement xml_HD = mydoc.CreateElement("HD");
                xml_HD.InnerText = GetHardDiskID();
                xml_root.AppendChild(xml_HD);
            }

            if ((nMask & REG_MAC) > 0)
            {
                XmlElement xml_MAC = mydoc.CreateElement("MAC");
                xml_MAC.InnerText = GetNetCardMAC();
                xml_root.AppendChild(xml_MAC);
            }

            slicense = mydoc.InnerXml;
            return slicense;
        }
        /// <summary>
        /// Always returns 1, whether or not the executable was found or started.
        /// </summary>
        public static int DoRegister(string reginfo = "")
        {
            // This call sits outside the try, so a WMI, key container or file save exception from
            // it reaches the caller.
            string regxmlfile = GetRegInfoXml(reginfo);

            try
            {
                string regexe = GetSignFileInAppPath()+"WiRegister.exe";
                if (File.Exists(regexe))
                {
                    // The path is quoted so a folder containing spaces arrives as one argument.
                    Process.Start(regexe, "\"" + regxmlfile + "\"");
                }
                else
                {
                    WriterLogs.WriteLogToTxt("+", RegAP_Name, Reg_Version, 1, "Can't Find Register Component");
                }
            }
            catch (Exception ex)
            {
                WriterLogs.WriteLogToTxt("+", RegAP_Name, Reg_Version, 2, ex.Message);
            }
            return 1;
        }
        /// <summary>
        /// Only starts the executable with "-u" and always returns 1; no local file is removed
        /// here.
        /// </summary>
        public static int DoUnRegister()
        {
            try
            {
                string regexe = GetSignFileInAppPath() + "WiRegister.exe";
                if( File.Exists(regexe) )
                {
                    Process.Start(regexe, "-u");
                }
                else
                {
                    WriterLogs.WriteLogToTxt("-", RegAP_Name, Reg_Version, 1, "Can't Find Register Component");
                }
            }
            catch(Exception ex)
            {
                WriterLogs.WriteLogToTxt("-", RegAP_Name, Reg_Version, 2, ex.Message);
            }
            return 1;
        }

        /// <summary>
        /// Unlike GetRegInfo, this ignores any mask and always includes all three hardware IDs. It
        /// adds identity, current UTC time and the public key, then overwrites WiRegisterRF.xml in
        /// the roaming application data WiRegister folder and returns its full path.
        /// </summary>
        public static string GetRegInfoXml(string validKeyInfo="")
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xml_root = xmlDoc.CreateElement("root");
            xmlDoc.AppendChild(xml_root);

            XmlElement xml_CPU = xmlDoc.CreateElement("CPU");
            xml_CPU.InnerText = GetCPUID();
            xml_root.AppendChild(xml_CPU);

            XmlElement xml_HD = xmlDoc.CreateElement("HD");
            xml_HD.InnerText = GetHardDiskID();
            xml_root.AppendChild(xml_HD);

            XmlElement xml_MAC = xmlDoc.CreateElement("MAC");
            xml_MAC.InnerText = GetNetCardMAC();
            xml_root.AppendChild(xml_MAC);


            XmlElement xml_AppName = xmlDoc.CreateElement("AppName");
            xml_AppName.InnerText = RegAP_Name;
            xml_root.AppendChild(xml_AppName);

            XmlElement xml_Version = xmlDoc.CreateElement("Version");
            xml_Version.InnerText = Reg_Version;
            xml_root.AppendChild(xml_Version);

            XmlElement xml_PIName = xmlDoc.CreateElement("PIName");
            xml_PIName.InnerText = PI_Name;
            xml_root.AppendChild(xml_PIName);

            XmlElement xml_PIVersion = xmlDoc.CreateElement("PIVersion");
            xml_PIVersion.InnerText = PI_Version;
            xml_root.AppendChild(xml_PIVersion);

            XmlElement xml_Time = xmlDoc.CreateElement("LocalTime");
            // Written in the same layout that FormatDateTime parses.
            xml_Time.InnerText = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss");
            xml_root.AppendChild(xml_Time);

            XmlElement xml_PubKey = xmlDoc.CreateElement("PublicKey");
            // InnerXml inserts the RSAKeyValue element as child nodes rather than escaped text.
            xml_PubKey.InnerXml = GetRSAPublicKey();
            xml_root.AppendChild(xml_PubKey);

            string regdir = GetSaveDataDirectory();
            string regfilepath = regdir + "\\" + Reg_XML_File;
            xmlDoc.Save(regfilepath);

            return regfilepath;
        }        
        /// <summary>
        /// Uses the same container name and machine store flag as DecryptSignContext, so the
        /// exported public half pairs with the private key used there; passing false to ToXmlString
        /// leaves out private parameters.
        /// </summary>
        private static string GetRSAPublicKey()
        {
            string keyXmlString = "";
            RSACryptoServiceProvider GenerateRSAProvider;

            string keyname = RsaKeyContainer;
            CspParameters param = new CspParameters();
            param.KeyContainerName = keyname;
            //判断当前应用是应该存放在当前机器还是当前用户（默认 CurrentUser）
            param.Flags = CspProviderFlags.UseMachineKeyStore;

            //添加访问权限
            CryptoKeySecurity security = new CryptoKeySecurity();
            //everyone用户
            SecurityIdentifier Identifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            security.AddAccessRule(new CryptoKeyAccessRule(Identifier, CryptoKeyRights.FullControl, AccessControlType.Allow));
            param.CryptoKeySecurity = security;

            GenerateRSAProvider = new RSACryptoServiceProvider(param);
            keyXmlString = GenerateRSAProvider.ToXmlString(false);
            GenerateRSAProvider.Dispose();
            return keyXmlString;
        }
        public static string DecryptString(string inputString, string xmlString)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(xmlString);

            // Length in characters of one Base64-encoded RSA block: a 1024-bit key gives 128
            // bytes, and 128 % 3 = 2, so (42 * 4) + 4 = 172. A 2048-bit key gives 256 bytes and
            // (85 * 4) + 4 = 344.
            int base64BlockSize = ((rsa.KeySize / 8) % 3 != 0) ? (((rsa.KeySize / 8) / 3) * 4) + 4 : ((rsa.KeySize / 8) / 3) * 4;
            // Integer division drops any trailing characters that do not fill a whole block.
            int iterations = inputString.Length / base64BlockSize;

            ArrayList arrayList = new ArrayList();
            for (int i = 0; i < iterations; i++)
            {
                byte[] encryptedBytes = Convert.FromBase64String(inputString.Substring(base64BlockSize * i, base64BlockSize));
                // Be aware the RSACryptoServiceProvider reverses the order of encrypted bytes after encryption and before decryption.
                Array.Reverse(encryptedBytes);
                // Passing true selects OAEP padding, so each block must have been encrypted with
                // OAEP.
                arrayList.AddRange(rsa.Decrypt(encryptedBytes, true));
            }

            rsa.Dispose();

            // The plaintext bytes from all blocks are joined and decoded as UTF-32, four bytes per
            // character.
            return Encoding.UTF32.GetString(arrayList.ToArray(Type.GetType("System.Byte")) as byte[]);
        }
    }
}
