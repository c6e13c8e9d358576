/*
 * Loads the program's settings once and hands them out through a shared instance. The constructor
 * takes a system directory from the registry, falling back to the current directory, and builds
 * the paths of an INI file and a binary profile file inside it. Only when both files exist does it
 * parse one INI section into key/value pairs and decode the profile through ProfileSys. Callers
 * get the instance from GetConfig, check Valid, then query keys with GetIni or GetIniInt.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace CasaWinExport {
    public class Configuration {
        const string regRoot = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Zalnebex\\CasaWin";
        const string profile = "profile.sys";
        const string casacomm = "CasaComm.ini";
        /// <summary>
        /// Only this INI section is read; keys in other sections never reach iniList.
        /// </summary>
        const string SectionDynamicImport = "Dynamic Import";
        /// <summary>
        /// Key names for GetIni; matching is exact and case-sensitive, so these spellings must
        /// equal the keys in the section.
        /// </summary>
        public const string KeyFileExtensionPrepare = "FileExtensionPrepare";
        public const string KeyFileExtensionImport = "FileExtensionImport";
        public const string KeyWatchDirectory = "WatchDirectory";
        public const string KeyProcessedDirectory = "ProcessedDirectory";
        public const string KeyConfigurationDirectory = "ConfigurationDirectory";
        public const string KeyLogDirectory = "LogDirectory";
        public const string KeyTransformDescriptionFile = "TransformDescriptionFile";
        public const string KeyInputDescriptionFile = "InputDescriptionFile";
        public const string KeyOutputDescriptionFile = "OutputDescriptionFile";
        public const string KeyDBDescriptionFile = "DBDescriptionFile";
        public const string KeyTestInputFile = "TestInputFile";
        public const string KeyLogPeriod = "LOG-period";
        public const string KeyTcpPortRemoteDBif = "TcpPortRemoteDBif";

        string fileNameCasaCom;
        string fileNameProfileSys;
        string sysPath;
        List<IniValuePair> iniList;
        ProfileSys profileSys;
        static Configuration theInstance;
        bool configurationValid;

        private Configuration() {
            configurationValid = false;
            this.iniList = new List<IniValuePair>();

            // Registry.GetValue returns the default "." when the key exists but lacks SysPath, and
            // null when the key itself is missing; the check below turns that null into "." too.
            sysPath = (string)Registry.GetValue(regRoot, "SysPath", ".");
            if (sysPath == null) {
                sysPath = ".";
            }
            this.fileNameCasaCom = sysPath + "\\" + casacomm;
            this.fileNameProfileSys = sysPath + "\\" + profile;

            // If either file is missing, nothing is parsed: iniList stays empty, so GetIni returns
            // null for every key, and profileSys stays null, so SystemVersion must not be read.
            if (!File.Exists(this.fileNameCasaCom) || !File.Exists(this.fileNameProfileSys)) {
                configurationValid = false;
            } else {
                ReadIniFile();
                this.profileSys = new ProfileSys(fileNameProfileSys);
                configurationValid = true;
            }
            theInstance = this;
        }

        public bool Valid {
            get { return configurationValid; }
        }

        /// <summary>
        /// Creates the instance on the first call; later calls return it without reloading, so
        /// edits to the files are not seen by a running process.
        /// </summary>
        public static Configuration GetConfig() {
            if (theInstance == null) {
                theInstance = new Configuration();
            }
            return theInstance;
        }

        public string SysDir { get { return sysPath; } }
        public string FileCasaComm { get { return fileNameCasaCom; } }
        public string FileProfileSys { get { return fileNameProfileSys; } }

        /// <summary>
        /// Linear scan in file order; with duplicate keys the first one wins, and a missing key
        /// yields null.
        /// </summary>
        public string GetIni(string key) {
            foreach (IniValuePair row in iniList) {
                if (row.Key.CompareTo(key) == 0) {
                    return row.Value;
                }
            }
            return null;
        }

        public int GetIniInt(string key, int defaultVal) {
            string inistr = GetIni(key);
            if (inistr != null) {
                // Int32.Parse throws on non-numeric or out-of-range text; defaultVal is used only
                // when the key is absent.
                int res = Int32.Parse(inistr);
                return res;
            }
            return defaultVal;
        }

        public List<IniValuePair> IniList { get { return this.iniList; } }

        public string SystemVersion { get { return profileSys.Version; } }

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileSection", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetPrivateProfileSection(string lpAppName, byte[] lpReturnedString, int nSize, string lpFileName);

        /// <summary>
        /// Fills iniList from the section. The API returns bufSize - 2 when the section does not
        /// fit, so the buffer is doubled (1024, 2048, 4096 and so on) and the call repeated. The
        /// result is NUL-terminated "key=value" rows closed by a second NUL.
        /// </summary>
        private void ReadIniFile() {
            int bufSize = 1024;
            byte[] buf = new byte[bufSize];
            int len = GetPrivateProfileSection(SectionDynamicImport, buf, bufSize, this.fileNameCasaCom);
            while (len == bufSize - 2) {
                bufSize *= 2;
                buf = new byte[bufSize];
                len = GetPrivateProfileSection(SectionDynamicImport, buf, bufSize, this.fileNameCasaCom);
            }
            String sectionStr = Encoding.Default.GetString(buf);
            String row = "";
            bool lastWasNull = false;
            foreach (char ch in sectionStr) {
                if (ch == '\0') {
                    // End of row
                    if (lastWasNull) {
                        // Two NULs in a row end the section. An empty section starts with a NUL,
                        // so it still adds one pair from an empty row, stored as "-"/"-".
                        return;
                    }
                    lastWasNull = true;
                    IniValuePair entry = new IniValuePair(row);
                    this.iniList.Add(entry);
                    row = "";
                } else {
                    lastWasNull = false;
                    row += ch;
                }
            }
        }
    }

    /// <summary>
    /// One parsed INI row. Example: "Port = 5000 ; note" gives key "Port" and value "5000"; a row
    /// without '=' gives key and value "-".
    /// </summary>
    public class IniValuePair {
        string key;
        string value;

        public IniValuePair(String row) {
            int pos = row.IndexOf('=');
            if (pos == -1) {
                key = "-";
                value = "-";
                return;
            }
            key = row.Substring(0, pos);
            value = row.Substring(pos + 1, row.Length - pos - 1);
            // Only text after the first '=' is searched, so later '=' stay in the value. A ';' at
            // position 0 is not treated as a comment, so "K=;x" keeps ";x".
            int valEnd = value.IndexOf(';');
            if (valEnd > 0) {
                value = value.Substring(0, valEnd);
            }
            key = key.Trim(' ', '\t');
            value = value.Trim(' ', '\t');
        }

        public string Key { get { return this.key; } }
        public string Value { get { return this.value; } }
    }

}
