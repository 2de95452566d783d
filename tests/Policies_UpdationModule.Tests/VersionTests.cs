using System;
using System.Reflection;
using Core_class;
using Xunit;

namespace Policies_UpdationModule.Tests
{
    // Program's start: the update check and the assembly resolvers.
    public class VersionTests
    {
        // Each resolver answers for its own library alone, so that any other, such as Windows
        // Forms' resources for en-GB, is looked up as usual.
        [Fact]
        public void Assembly_resolvers_leave_other_assemblies_alone()
        {
            foreach (string handler in new[] { "CurrentDomain_AssemblyResolve", "CurrentDomains_AssemblyResolve" })
            {
                MethodInfo resolve = typeof(AGENT).Assembly.GetType("Policies_UpdationModule.Program").GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Static);
                Assert.Null(resolve.Invoke(null, new object[] { null, new ResolveEventArgs("System.Windows.Forms.resources, Version=4.0.0.0, Culture=en-GB, PublicKeyToken=b77a5c561934e089") }));
            }
        }

        // updateSoftware compares new Version(Application.ProductVersion), the module's informational version.
        [Fact]
        public void Product_version_parses_as_updateSoftware_reads_it()
        {
            string productVersion = typeof(AGENT).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            Assert.Equal(new Version(1, 0, 0), new Version(productVersion));
        }
    }
}
