/*
 * Exercises the static Logger against real registry values and a real log file, with each test
 * writing its inputs under HKEY_LOCAL_MACHINE\SOFTWARE through Set, which needs rights to change
 * that hive. Checks cover defaults, the Wow6432Node fallback, LoadRegistry, and WriteLog's level
 * filter and console echo.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace RemoteExchClient
{
    // Logger's state is static, so these tests share one class and run one after another.
    public class LoggerTests
    {
        /// <summary>
        /// Creates the key if absent and stores value as a string; using disposes the handle once
        /// written.
        /// </summary>
        static void Set(string path, string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + path))
                key.SetValue(name, value);
        }

        [Fact]
        public void ReadRegistryGivesValueOrDefault()
        {
            Set(Logger.RBS_CLIENT_SETTINGS, "Read", "value");
            string path = @"SOFTWARE\" + Logger.RBS_CLIENT_SETTINGS;
            Assert.Equal("value", Logger.ReadRegistry(Registry.LocalMachine, path, "Read", "dflt"));
            Assert.Equal("dflt", Logger.ReadRegistry(Registry.LocalMachine, path, "Missing", "dflt"));
            Assert.Equal("dflt", Logger.ReadRegistry(Registry.LocalMachine, path + @"\Missing", "Read", "dflt"));
        }

        [Fact]
        public void GetRegKeyValueFallsBackToWow6432Node()
        {
            Set(@"Wow6432Node\" + Logger.RBS_CLIENT_SETTINGS, "Fallback", "32");
            // The empty 64-bit value counts as absent here, so the Wow6432Node copy is returned;
            // once it holds 64, that value wins.
            Set(Logger.RBS_CLIENT_SETTINGS, "Fallback", "");
            Assert.Equal("32", Logger.GetRegKeyValue(Logger.RBS_CLIENT_SETTINGS, "Fallback", ""));
            Set(Logger.RBS_CLIENT_SETTINGS, "Fallback", "64");
            Assert.Equal("64", Logger.GetRegKeyValue(Logger.RBS_CLIENT_SETTINGS, "Fallback", ""));
        }

        [Fact]
        public void LoadRegistryReadsLogLevelAndAllowMultiple()
        {
            Set(Logger.RBS_CLIENT_SETTINGS, "LogLevel", "3");
            Set(Logger.RBS_CLIENT_EXCH2007, "AllowMultiple", "TRUE");
            // Cleared first because static state survives earlier tests; otherwise a stale true
            // would pass without LoadRegistry setting it.
            Logger.bAllowMultiple = false;
            Logger.LoadRegistry();
            Assert.Equal("3", Logger.strLogLevel);
            Assert.True(Logger.bAllowMultiple);
        }

        [Fact]
        public void WriteLogAppendsLinesWithinLogLevel()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RBSExchange2007_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Deleted so the line count covers only this run.
            File.Delete(file);
            TextWriter stdout = Console.Out;
            StringWriter console = new StringWriter();
            Console.SetOut(console);
            try
            {
                Set(Logger.RBS_CLIENT_SETTINGS, "LogLevel", "1");
                Logger.WriteLog("first", 1);
                Logger.WriteLog("too detailed", 2);
                Logger.WriteLog("second", 0);
                Set(Logger.RBS_CLIENT_SETTINGS, "LogLevel", "high");
                // A non-numeric LogLevel must write nothing: with 1, levels 1 and 0 pass and 2 is
                // dropped, so the file holds two lines.
                Logger.WriteLog("not numeric", 0);
            }
            finally
            {
                // Restored in finally so a throwing write cannot leave the console captured.
                Console.SetOut(stdout);
            }
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" : first", lines[0]);
            Assert.EndsWith(" : second", lines[1]);
            Assert.Contains("first", console.ToString());
            Assert.DoesNotContain("too detailed", console.ToString());
        }
    }
}
