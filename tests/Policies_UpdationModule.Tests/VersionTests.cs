using System;
using System.Reflection;
using Core_class;
using Xunit;

namespace Policies_UpdationModule.Tests
{
    // Program.updateSoftware compares new Version(Application.ProductVersion), the module's informational version.
    public class VersionTests
    {
        [Fact]
        public void Product_version_parses_as_updateSoftware_reads_it()
        {
            string productVersion = typeof(AGENT).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            Assert.Equal(new Version(1, 0, 0), new Version(productVersion));
        }
    }
}
