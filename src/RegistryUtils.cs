using Xsa.InstConfiguration;
using System;
using System.IO;

namespace Agilent.SA.Glacier
{
    public static class RegistryUtils
    {
        /// <summary>
        /// Prefixes a path with the Software key, adding the WOW64 node for 64-bit processes.
        /// </summary>
        public static string RegistrySoftwarePath(string path)
        {
            // The WOW64 node is added when this process itself is 64-bit, e.g. "X" becomes
            // Software\Wow6432Node\X.
            if(Environment.Is64BitProcess)
                return Path.Combine("Software", "Wow6432Node", path);
            else
                return Path.Combine("Software", path);
        }

        public const int DEFAULT_INSTRUMENT_PORT = 3574;

        /// <summary>
        /// DEFAULT_INSTRUMENT_PORT (3574) is passed as the fallback when the registry value is
        /// read.
        /// </summary>
        public static int GetInstrumentPort()
        {
            int port;
            RegHelper.TryGetKeyValue(RegistryKeys.KeysightSaInstrument, "InstrumentPort", out port, 
                DEFAULT_INSTRUMENT_PORT);
            return port;
        }
    }
}
