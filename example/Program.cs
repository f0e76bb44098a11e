/*
 * Loads and prints the registry logging settings, then logs args[0] at the level parsed from
 * args[1].
 */
using System;

namespace RemoteExchClient
{
    class Program
    {
        static void Main(string[] args)
        {
            Logger.LoadRegistry();
            Console.WriteLine("LogLevel: " + Logger.strLogLevel + ", AllowMultiple: " + Logger.bAllowMultiple);
            Logger.WriteLog(args[0], Convert.ToInt32(args[1]));
        }
    }
}
