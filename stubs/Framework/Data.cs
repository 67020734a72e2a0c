// Stand-in for the host program's framework: parameters (Keysight.SA.Data) and registry helpers
// (Xsa.InstConfiguration). Only the members that the plug-in calls.
using System;
using Microsoft.Win32;

namespace Keysight.SA.Data
{
    public abstract class Parameter<T>
    {
        T _value;

        public event EventHandler ValueChanged;

        public string Key { get; set; }

        public T DefaultValue { get; set; }

        /// <summary>Raises ValueChanged when the value changes.</summary>
        public T Value
        {
            get { return _value; }
            set
            {
                if (Equals(_value, value))
                    return;
                _value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public interface IStringParameter
    {
        string Key { get; set; }
        string DefaultValue { get; set; }
        string Value { get; set; }
        event EventHandler ValueChanged;
    }

    public class StringParameter : Parameter<string>, IStringParameter { }

    public interface IBooleanParameter
    {
        bool DefaultValue { get; set; }
        bool Value { get; set; }
    }

    public class BooleanParameter : Parameter<bool>, IBooleanParameter { }

    public interface IEnumParameter { object Value { get; set; } }

    public class EnumParameter<T> : Parameter<T>, IEnumParameter where T : struct
    {
        object IEnumParameter.Value
        {
            get { return Value; }
            set { Value = (T)Enum.ToObject(typeof(T), value); }
        }
    }

    /// <summary>An action that a key or a SCPI command runs.</summary>
    public class ImmediateAction
    {
        public Delegate CallbackDelegate { get; set; }

        public bool IsArray { get; set; }
    }
}

namespace Xsa.InstConfiguration
{
    public enum RegistryKeys { Local_Machine, Current_User, KeysightSaInstrument }

    /// <summary>
    /// Reads of Microsoft.Win32.Registry. Sub keys are read below the vendor's Software key.
    /// </summary>
    public static class RegHelper
    {
        public const string VendorKey = @"Software\Keysight";

        static RegistryKey Open(RegistryKeys key, string subKey)
        {
            RegistryKey root = key == RegistryKeys.Current_User ? Registry.CurrentUser : Registry.LocalMachine;
            string path = key == RegistryKeys.KeysightSaInstrument ? VendorKey + @"\SA\Instrument" : VendorKey;
            if (!string.IsNullOrEmpty(subKey))
                path += @"\" + subKey.Trim('\\');
            return root.OpenSubKey(path);
        }

        static bool TryRead<T>(RegistryKey key, string name, out T value, T defaultValue)
        {
            value = defaultValue;
            object raw = key?.GetValue(name);
            key?.Close();
            if (raw == null)
                return false;
            value = (T)Convert.ChangeType(raw, typeof(T));
            return true;
        }

        public static bool TryGetKeyValue<T>(RegistryKeys key, string name, out T value, T defaultValue)
        {
            return TryRead(Open(key, null), name, out value, defaultValue);
        }

        public static bool TryGetSubKeyValue<T>(RegistryKeys key, string name, string subKey, out T value, T defaultValue)
        {
            return TryRead(Open(key, subKey), name, out value, defaultValue);
        }

        /// <summary>Reads a string value; with throwOnError false a failed read gives false.</summary>
        public static bool TryGetSubKeyValue(RegistryKeys key, string name, string subKey, out string value, bool throwOnError)
        {
            try
            {
                return TryRead(Open(key, subKey), name, out value, "");
            }
            catch (Exception) when (!throwOnError)
            {
                value = "";
                return false;
            }
        }

        public static bool TryGetSubKeyNames(RegistryKeys key, string subKey, out string[] names)
        {
            using (RegistryKey found = Open(key, subKey))
            {
                names = found?.GetSubKeyNames();
                return found != null;
            }
        }

        public static bool TryGetSoftwareSubKeyValue<T>(string name, out T value, T defaultValue, string subKey, RegistryHive hive)
        {
            return TryGetSubKeyValue(hive == RegistryHive.CurrentUser ? RegistryKeys.Current_User : RegistryKeys.Local_Machine,
                name, subKey, out value, defaultValue);
        }
    }
}
