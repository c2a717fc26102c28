/*
 * Reads appSettings values from ConfigurationManager and converts them to int, bool, Version or
 * string, giving back a caller default or null instead of throwing. Every method follows the same
 * pattern. It parses the raw value and returns the fallback when parsing fails or the key is
 * missing. On any exception it logs through Logger when Logger.IsOn and returns that same
 * fallback. Nothing is cached, so every call reads the configuration again.
 */
namespace Symelor.Shared.Common.ApplicationConfiguration
{
    using System;
    using System.Configuration;
    using System.Reflection;

    using Symelor.Shared.Diagnostics;

    public static class ConfigurationManagerHelper
    {
        public static int GetInt32Value(string key, int defaultValue)
        {
            try
            {
                int value;
                // A missing key yields null, which TryParse rejects, so absent and non-numeric
                // settings both return defaultValue; "12" returns 12, while "12a" returns the
                // default.
                if (int.TryParse(ConfigurationManager.AppSettings[key], out value))
                {
                    return value;
                }
                
                return defaultValue;
            }
            catch (Exception e)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), e);
                }
                return defaultValue;
            }
        }

        public static int? GetInt32Value(string key)
        {
            try
            {
                int value;
                if (int.TryParse(ConfigurationManager.AppSettings[key], out value))
                {
                    return value;
                }
                
                return null;
            }
            catch (Exception e)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), e);
                }

                return null;
            }
        }

        public static bool GetBoolValue(string key, bool defaultValue)
        {
            try
            {
                bool value;
                // bool.TryParse accepts only true or false, in any letter case, so "1" or "yes"
                // fall back to defaultValue.
                if (bool.TryParse(ConfigurationManager.AppSettings[key], out value))
                {
                    return value;
                }

                return defaultValue;
            }
            catch (Exception e)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), e);
                }
                return defaultValue;
            }
        }

        public static Version GetVersionValue(string key, Version defaultValue)
        {
            try
            {
                // There is no TryParse here. A missing key (null) or text such as "1", with fewer
                // than two parts, makes the constructor throw, so these cases reach the catch, are
                // logged when enabled, and return defaultValue; "1.2.3" parses.
                return new Version(ConfigurationManager.AppSettings[key]);
            }
            catch (Exception e)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), e);
                }

                return defaultValue;
            }
        }

        public static string GetStringValue(string key, string defaultValue)
        {
            try
            {
                var value = ConfigurationManager.AppSettings[key];

                // An empty value counts as unset and returns defaultValue, unlike the one-argument
                // overload, which returns it as is.
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
                
                return defaultValue;
            }
            catch (Exception e)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), e);
                }

                return defaultValue;
            }
        }

        public static string GetStringValue(string key)
        {
            try
            {
                // Returns null for a missing key; on an exception the fallback is also null.
                return ConfigurationManager.AppSettings[key];
            }
            catch (Exception e)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), e);
                }

                return null;
            }
        }
    }
}
