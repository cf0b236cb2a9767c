/*
 * Writes two SQL Server instance names to the local machine registry, checks how
 * GetSqlServersAsync turns them into server names, and then removes the key again.
 */
using System;
using BrisaTra;
using Microsoft.Win32;
using Xunit;

namespace BraneZa.Tests
{
    public class OdbcHelperTests
    {
        [Fact]
        public void SqlServersAreListedFromTheInstalledInstances()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server"))
            {
                key.SetValue("InstalledInstances", new[] { "MSSQLSERVER", "EVE" }, RegistryValueKind.MultiString);
            }
            try
            {
                var servers = OdbcHelper.GetSqlServersAsync().Result;
                // The default instance MSSQLSERVER becomes the bare machine name, and the named
                // instance becomes machine\EVE.
                Assert.Equal(new[] { Environment.MachineName, Environment.MachineName + "\\EVE" }, servers);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Microsoft\\Microsoft SQL Server");
            }
        }
    }
}
