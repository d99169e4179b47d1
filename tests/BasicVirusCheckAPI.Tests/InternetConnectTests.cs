/*
 * Checks InternetConnect against the machine's network state and against the UsePayAsYouGo setting
 * in HDDSetting.config under ProgramData. Each test deletes that shared file first, so no setting
 * from an earlier test carries over.
 */
using System;
using System.IO;
using System.Reflection;

using UpdateCheckAPI;
using Xunit;

namespace BasicVirusCheckAPI.Tests
{
    /// <summary>
    /// Tests of <see cref="InternetConnect" /> and the HDDSetting.config file that it reads.
    /// </summary>
    public class InternetConnectTests
    {
        /// <summary>
        /// The configuration file, where InternetConnect looks for it.
        /// </summary>
        private readonly string _configFile = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), "Config\\HDDSetting.config");

        [Fact]
        public void IsConnectionAllowedFollowsTheMachinesConnectionWhenPayAsYouGoIsNotAllowed()
        {
            File.Delete(_configFile);

            // With the file gone, an up non-loopback link that is not dial-up is expected to give
            // true.
            bool expected = CUpdateEnvironmentCheck.IsInternetAvailable() && !CUpdateEnvironmentCheck.IsInternetTypeDUN();

            Assert.Equal(expected, new InternetConnect().IsConnectionAllowed());
        }

        [Theory]
        [InlineData("true", true)]
        [InlineData("false", false)]
        [InlineData(null, false)]
        public void IsAllowConnectOnAPayReadsUsePayAsYouGo(string value, bool expected)
        {
            File.Delete(_configFile);
            // A null value leaves the file missing, which the last case expects to read as false.
            if (value != null)
            {
                File.WriteAllText(_configFile, "<Settings><UsePayAsYouGo value=\"" + value + "\"/></Settings>");
            }

            // The method is private, so it is found by name; if it is renamed, method is null and
            // Invoke throws NullReferenceException.
            MethodInfo method = typeof(InternetConnect).GetMethod("IsAllowConnectOnAPay", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.Equal(expected, method.Invoke(new InternetConnect(), null));
        }
    }
}
