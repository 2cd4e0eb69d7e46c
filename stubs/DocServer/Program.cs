/*
 * Stand-in for the document server (the real one cannot be had): starts DocumentServer on
 * http://127.0.0.1:PORT/ with the users, folders and files of a JSON data file.
 * Usage: mono DocServer.exe PORT [DATAFILE]   (DATAFILE defaults to docserver-data.json beside the exe)
 */
using System;
using System.IO;
using System.Threading;

namespace DocServer
{
    public static class Program
    {
        public static int Main(string[] pastrArgs)
        {
            int lintPort;
            if (pastrArgs.Length < 1 || !int.TryParse(pastrArgs[0], out lintPort) || lintPort < 1 || lintPort > 65535)
            {
                Console.Error.WriteLine("Usage: mono DocServer.exe PORT [DATAFILE]");
                return 2;
            }
            string lstrDataFile = pastrArgs.Length > 1 ? pastrArgs[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "docserver-data.json");
            DocumentServer lobjServer = new DocumentServer(lstrDataFile, lintPort);
            lobjServer.Start();
            Console.WriteLine("Document server stand-in listening on http://127.0.0.1:" + lintPort + "/ with " + lstrDataFile);
            ManualResetEvent lobjStop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; lobjStop.Set(); };
            lobjStop.WaitOne();
            lobjServer.Stop();
            return 0;
        }
    }
}
