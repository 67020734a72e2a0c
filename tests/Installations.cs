/*
 * Writes test installations into the registry below RegHelper.VendorKey, in the machine or the
 * user hive, and deletes that tree from both hives again. Set is the one writer: A and B put their
 * values through it under the A key or under a B folder.
 */
using System.IO;
using Agilent.SA.Glacier;
using Microsoft.Win32;
using Xsa.InstConfiguration;

namespace Glacier.Tests
{
    /// <summary>Registers installations below the vendor's Software key, and removes them.</summary>
    static class Installations
    {
        public static readonly RegistryKey Machine = Registry.LocalMachine, User = Registry.CurrentUser;

        /// <summary>The analysis program's stand-in, beside the tests.</summary>
        public static readonly string AnalysisProgram = Path.Combine(Path.GetDirectoryName(typeof(Installations).Assembly.Location), "AnalysisProgram.exe");

        public static void Set(RegistryKey root, string subKey, string name, object value)
        {
            // CreateSubKey opens the key when it exists and creates any missing level otherwise; a
            // trailing backslash on subKey is trimmed so the path never ends in an empty part.
            using (RegistryKey key = root.CreateSubKey(RegHelper.VendorKey + "\\" + subKey.TrimEnd('\\')))
                key.SetValue(name, value);
        }

        public static void A(string version, string exePath)
        {
            Set(Machine, LocalMeasurement.GlacierAKey, "Version", version);
            Set(Machine, LocalMeasurement.GlacierAKey, LocalMeasurement.ExePathValue, exePath);
        }

        /// <summary>
        /// The folder name is appended straight to GlacierBKey, so each folder is a separate B
        /// installation, and root picks the user or machine hive.
        /// </summary>
        public static void B(RegistryKey root, string folder, string build, string exePath)
        {
            Set(root, LocalMeasurement.GlacierBKey + folder, "Build", build);
            Set(root, LocalMeasurement.GlacierBKey + folder, LocalMeasurement.ExePathValue, exePath);
        }

        public static void Clear()
        {
            // The false argument makes a missing tree no error, so Clear can run when nothing was
            // registered.
            Machine.DeleteSubKeyTree(RegHelper.VendorKey, false);
            User.DeleteSubKeyTree(RegHelper.VendorKey, false);
        }
    }
}
