using System;
using System.IO;
using Xunit;

namespace EldeTec.Tests
{
    public class CoreTests
    {
        [Fact]
        public void SettingsLiveInTheUsersFolder()
        {
            TestSupport.NewApp();
            Assert.StartsWith(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), App.AppFilePath);
        }
    }
}
