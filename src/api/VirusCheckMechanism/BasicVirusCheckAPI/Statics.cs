using System;

namespace BasicVirusCheckAPI
{
    /// <summary>
    /// Overall outcome of a virus scan, including network and update failures.
    /// </summary>
    public enum ScanResult
    {
        VirusDatabaseUpdateFailed,
        VirusScannerError,
        NoVirus,
        NoNetworkConnection,
        VirusFound
    }

    /// <summary>
    /// Diferent log categories
    /// </summary>
    public enum Category
    {
        Debug, Information, Warning, Exception
    }

    /// <summary>
    /// Logged message priorities
    /// </summary>
    public enum Priority
    {
        /// <summary>
        /// None is 0, so it is the default value of an unset Priority.
        /// </summary>
        None, Low, Normal, High
    }
}
