using System;
using System.IO;
using System.Xml;
using System.Diagnostics.CodeAnalysis;

using UpdateCheckAPI;

namespace BasicVirusCheckAPI
{
    /// <summary>
    /// Class InternetConnect - This class is used to check internet connection.
    /// </summary>
    public class InternetConnect
    {
        /// <summary>
        /// The configuration file name
        /// </summary>
        private const string CONFIGURATION_FILE_NAME = "Config\\HDDSetting.config";

        /// <summary>
        /// The use pay as you go
        /// </summary>
        private const string USE_PAY_AS_YOU_GO = "UsePayAsYouGo";

        /// <summary>
        /// The enable advance
        /// </summary>
        private const string ENABLE_ADVANCE = "EnableAdvance";

        /// <summary>
        /// The _config file
        /// </summary>
        private string _configFile = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), CONFIGURATION_FILE_NAME);

        /// <summary>
        /// Initializes a new instance of the <see cref="InternetConnect" /> class.
        /// </summary>
        public InternetConnect()
        {
            this.ParentWindowHandel = IntPtr.Zero;
        }

        /// <summary>
        /// Gets or sets the parent window handel.
        /// </summary>
        /// <value>
        /// The parent window handel.
        /// </value>
        public IntPtr ParentWindowHandel { get; set; }

        /// <summary>
        /// Determines whether [is connection allowed] [the specified popup internet dialog].
        /// </summary>
        /// <param name="popupInternetDialog">if set to <c>true</c> [popup internet dialog].</param>
        /// <param name="popupPayAsYouGoDialog">if set to <c>true</c> [popup pay as you go dialog].</param>
        /// <returns>
        ///   <c>true</c> if [is connection allowed] [the specified popup internet dialog]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsConnectionAllowed(bool popupInternetDialog = true, bool popupPayAsYouGoDialog = true)
        {
            // Stays false when there is no internet connection. A pay connection is allowed only
            // when the config file enables it.
            bool isConnectionAllowed = false;

            if (IsInternetConnected())
            {
                if (IsOnAPayConnection())
                {
                    if (!IsAllowConnectOnAPay())
                    {
                        isConnectionAllowed = false;
                    }
                    else
                    {
                        isConnectionAllowed = true;
                    }
                }
                else
                {
                    isConnectionAllowed = true;
                }
            }

            return isConnectionAllowed;
        }

        /// <summary>
        /// Determines whether this instance is allow connect on a pay.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is allow connect on a pay; otherwise, <c>false</c>.
        /// </returns>
        private bool IsAllowConnectOnAPay()
        {
            bool isAllowOnAPay = false;

            XmlDocument settingsDoc = new XmlDocument();
            // With a null resolver, no external resources such as DTDs are fetched while the
            // config file loads.
            settingsDoc.XmlResolver = null;

            // A missing config file means pay connections are not allowed.
            if (File.Exists(_configFile))
            {
                settingsDoc.Load(_configFile);
                XmlNodeList rootNodes = settingsDoc.GetElementsByTagName(USE_PAY_AS_YOU_GO);
                if (rootNodes != null && rootNodes.Count > 0)
                {
                    // Only the first UsePayAsYouGo element counts. Its value attribute must parse
                    // as a boolean ("true"/"false", any case), otherwise Convert throws. That
                    // exception, and one for a missing attribute, reaches the caller.
                    isAllowOnAPay = Convert.ToBoolean(rootNodes[0].Attributes["value"].Value);
                }
            }

            return isAllowOnAPay;
        }

        /// <summary>
        /// Determines whether [is internet connected].
        /// </summary>
        /// <returns>
        /// <c>true</c> if [is internet connected]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsInternetConnected()
        {
            return UpdateCheckAPI.CUpdateEnvironmentCheck.IsInternetAvailable();
        }

        /// <summary>
        /// Determines whether [is on a pay connection].
        /// </summary>
        /// <returns>
        /// <c>true</c> if [is on a pay connection]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsOnAPayConnection()
        {
            // A connection reported as DUN is treated as a pay connection.
            return UpdateCheckAPI.CUpdateEnvironmentCheck.IsInternetTypeDUN();
        }
    }
}
