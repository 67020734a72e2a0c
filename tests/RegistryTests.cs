/*
 * Checks RegistryUtils against registrations written by Installations; xUnit makes a new instance
 * for each test and disposes it, so the registry tree is cleared after every test.
 */
using System;
using System.IO;
using Agilent.SA.Glacier;
using Xunit;

namespace Glacier.Tests
{
    public class RegistryTests : IDisposable
    {
        public void Dispose() { Installations.Clear(); }

        [Fact]
        public void InstrumentPortIsTheDefaultUntilOneIsRegistered()
        {
            // Cleared first as well, so no earlier registration hides the default 3574.
            Installations.Clear();
            Assert.Equal(3574, RegistryUtils.GetInstrumentPort());

            Installations.Set(Installations.Machine, @"SA\Instrument", "InstrumentPort", 5025);
            Assert.Equal(5025, RegistryUtils.GetInstrumentPort());
        }

        [Fact]
        public void SoftwarePathAddsTheWow64NodeInA64BitProcess()
        {
            // A 64-bit process gets Wow6432Node between Software and the name; a 32-bit one gets
            // the plain path.
            string expected = Environment.Is64BitProcess ? Path.Combine("Software", "Wow6432Node", "X") : Path.Combine("Software", "X");
            Assert.Equal(expected, RegistryUtils.RegistrySoftwarePath("X"));
        }
    }
}
