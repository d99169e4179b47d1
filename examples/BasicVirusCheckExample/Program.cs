using System;
using System.IO;

using BasicVirusCheckAPI;

namespace BasicVirusCheckExample
{
    /// <summary>
    /// Logs each command-line argument and tells whether the machine may connect to the internet.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Entry point.
        /// </summary>
        /// <param name="args">The messages to log.</param>
        public static void Main(string[] args)
        {
            // The suite's installer makes the log folder; do as it would
            string logFolder = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), @"Sony Corporation\PELVOVAN Care\")).FullName;

            var logger = new Logger();
            foreach (string message in args)
            {
                logger.Log(message, Category.Information, Priority.Normal);
            }
            // Only exception and high-priority messages are written at once; the rest wait here,
            // so skipping this call can leave the arguments unwritten.
            logger.Flush();

            // IsConnectionAllowed is true only when a non-loopback interface is up and, unless
            // pay-as-you-go is allowed, none is dial-up.
            Console.WriteLine("Connection allowed: " + new InternetConnect().IsConnectionAllowed());
            // LogFile is a bare file name, because SetLogName refuses full paths, so it must be
            // joined to the folder.
            Console.WriteLine("Log file: " + Path.Combine(logFolder, logger.LogFile));
        }
    }
}
