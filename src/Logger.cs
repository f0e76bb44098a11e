/*
 * Writes timestamped messages to the console and to a daily log file beside the application,
 * filtered by a level read from the local-machine registry. Each WriteLog call first reloads
 * settings through LoadRegistry, which reads via GetRegKeyValue and ReadRegistry. The settings
 * live in static fields shared by all callers. Failures at every step are swallowed, not thrown.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace RemoteExchClient
{
    public  class Logger
    {
        public static string RBS_CLIENT_SETTINGS = "Quantum Tech, Inc.\\Remote Backup\\Settings";
        public static string RBS_CLIENT_EXCH2007 = "Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server";
        /// <summary>
        /// Kept as text and parsed in WriteLog, so by default only messages with level 0 or below
        /// are written.
        /// </summary>
        public static string strLogLevel = "0";
        /// <summary>
        /// LoadRegistry only ever sets this to true, so once enabled it stays true for the process.
        /// </summary>
        public static bool bAllowMultiple = false;

        public static void LoadRegistry()
        {
            string sret = string.Empty;

            try
            {
                sret = GetRegKeyValue(RBS_CLIENT_SETTINGS, "LogLevel", "");
                if (!string.IsNullOrEmpty(sret))
                {
                    // A missing or empty value keeps the level already held.
                    strLogLevel = sret;
                }

                sret = GetRegKeyValue(RBS_CLIENT_EXCH2007, "AllowMultiple", "");
                if (!string.IsNullOrEmpty(sret))
                {
                    // ToLower makes the check case-insensitive; any other text leaves the flag
                    // unchanged.
                    if (sret.ToLower() == "true")
                    {
                        bAllowMultiple = true;
                    }
                }
            }
            catch (Exception)
            { }
        }
        public static string GetRegKeyValue(string Path, string Key,string sDefault)
        {

            string Ret = "";

            try
            {

                Ret = ReadRegistry(Registry.LocalMachine, @"SOFTWARE\" + Path, Key, sDefault);
                // The Wow6432Node path is tried only when the first read is empty, which with a
                // non-empty sDefault never happens, since ReadRegistry returns that default.
                if (string.IsNullOrEmpty(Ret))
                {
                    Ret = ReadRegistry(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\" + Path, Key, sDefault);
                }

            }
            catch (Exception)
            {

                Ret = "";
            }

            return Ret;
        }
        public static string ReadRegistry(RegistryKey node, string nodepath, string keyname, string sDefault)
        {
            string val = "";
            try
            {
                using (RegistryKey subKey = node.OpenSubKey(nodepath))
                {
                    // A missing subkey leaves subKey null, so GetValue throws and the catch returns the
                    // default.
                    val = Convert.ToString(subKey.GetValue(keyname));
                }

            }

            catch
            {

                val = "";
            }

            if (string.IsNullOrEmpty(val))
            {
                val = sDefault;
            }
            return val;
        }

        public static void WriteLog(string strMessage, int iLevel)
        {
            LoadRegistry();

            string strCurPath = AppDomain.CurrentDomain.BaseDirectory;

            // The date is formatted as yyyyMMdd, so each calendar day gets a new file.
            string strFile = Path.Combine(strCurPath, @"RBSExchange2007_" + DateTime.Now.ToString("yyyy-MM-dd").Replace("-", "") + ".log");
                
            try
            {
                // With level "2", messages at levels 0 to 2 are written and level 3 is skipped; a
                // non-numeric level throws here and nothing is logged.
                if (Convert.ToInt32(strLogLevel) >= iLevel)
                {
                    DateTime t = DateTime.Now;
                    Console.WriteLine(t.ToShortDateString() + " " + t.ToLongTimeString() + " " + strMessage); 

                    using (StreamWriter sw = new StreamWriter(strFile, true))
                    {
                        sw.Write(t.ToShortDateString() + " " + t.ToLongTimeString() + " : " + strMessage + Environment.NewLine);
                    }
                }
            }
            catch (Exception)
            {
                //could not write to log, however don't throw the exception - ignore it
            }
        }
    }

}
