/*
 * Exercises the static Logger from end to end. Each test writes an XML configuration into a fresh
 * temp folder, with a text file output under its Logs subfolder and a Warning rule for this
 * namespace, and points Logger at it. The test then logs, calls Terminate and reads
 * Logger.CurrentLogFullFileName, whose first line is a header and whose later lines are entries.
 * Logger state is static, so every test sets the configuration again, and each finally block
 * terminates the logger before deleting the folder that holds the log.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Symelor.Shared.Diagnostics.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// A configuration with a text file output and a Warning rule for this namespace: warnings
        /// and errors (under any of their names) reach the file, infos and debug lines do not.
        /// </summary>
        [Fact]
        public void LoggerWritesWhatItsConfigurationSays()
        {
            var folder = Path.Combine(Path.GetTempPath(), "LoggerTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var configuration = WriteConfiguration(folder);

                // The program reads the file beside its executable first; pointed at this one,
                // the logger reads it.
                Logger.ConfigurationFullFileName = configuration;
                // The configuration written above sets isOn to True, so the logger is on once it
                // has read that file.
                Assert.True(Logger.IsOn);

                var method = MethodBase.GetCurrentMethod();
                Logger.Log(method, LogLevel.Info, "info line");
                Logger.Log(method, LogLevel.Trace, "trace line");
                Logger.Log(method, LogLevel.Warn, "warn line");
                Logger.Log(method, LogLevel.Critical, "critical line");
                Logger.Terminate();

                var lines = File.ReadAllLines(Logger.CurrentLogFullFileName);
                Assert.StartsWith("Created: ", lines[0]);
                // Each entry line is split on tabs, and fields 2 and 3 (the level name and the
                // message) are kept. Warn is written as "Warning" and Critical as "Error". Info
                // and Trace fall below the Warning rule, so only two entries remain.
                Assert.Equal(new[] { "Warning\twarn line", "Error\tcritical line" },
                    lines.Skip(1).Select(l => string.Join("\t", l.Split('\t').Skip(2).Take(2))).ToArray());
            }
            finally
            {
                Logger.Terminate();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// With encryption on, each line of an entry is written as its own Base64 cipher text, a
        /// blank line too.
        /// </summary>
        [Fact]
        public void EncryptedLogWritesEveryLineOfAnEntry()
        {
            var folder = Path.Combine(Path.GetTempPath(), "LoggerTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                Logger.ConfigurationFullFileName = WriteConfiguration(folder);
                // The same key and IV bytes go to the logger as Base64 and are reused below to
                // decrypt what it wrote.
                var key = new byte[32];
                var iv = new byte[16];
                Logger.EnableAesEncryption(Convert.ToBase64String(key), Convert.ToBase64String(iv), 256);

                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning, "first\n\nthird");
                Logger.Terminate();

                // The header line is skipped, and each remaining line is decoded from Base64 and
                // decrypted on its own, because every line is a separate cipher text.
                var lines = File.ReadAllLines(Logger.CurrentLogFullFileName).Skip(1).Select(l =>
                {
                    using (var aes = new RijndaelManaged { Key = key, IV = iv })
                    {
                        var cipher = Convert.FromBase64String(l);
                        return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
                    }
                }).ToArray();
                // "first\n\nthird" gives three lines: the entry's prefix ends in a tab before
                // "first", the empty middle line decrypts to "", and "third" is followed by a tab.
                Assert.Equal(3, lines.Length);
                Assert.EndsWith("\tfirst", lines[0]);
                Assert.Equal("", lines[1]);
                Assert.StartsWith("third\t", lines[2]);
            }
            finally
            {
                Logger.Terminate();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LoggerSwitchedOffWritesNothing()
        {
            var folder = Path.Combine(Path.GetTempPath(), "LoggerTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                Logger.ConfigurationFullFileName = WriteConfiguration(folder);
                // Setting IsOn to false after the configuration is loaded overrides its
                // isOn="True". The Error entry is dropped, and only the header line is left in the
                // file.
                Logger.IsOn = false;
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error, "error line");
                Logger.Terminate();

                Assert.Single(File.ReadAllLines(Logger.CurrentLogFullFileName));
            }
            finally
            {
                Logger.Terminate();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A configuration with a text file output in the folder's Logs and a Warning rule for
        /// this namespace.
        /// </summary>
        private static string WriteConfiguration(string folder)
        {
            // The log output goes to the Logs subfolder of this folder, so deleting the folder
            // removes the logs too.
            var configuration = Path.Combine(folder, "LoggerConfiguration.xml");
            File.WriteAllText(configuration,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<LoggerConfiguration>\n  <Settings isOn=\"True\" />\n" +
                "  <OutputTypes><OutputType destination=\"TextFile\" filePath=\"" + Path.Combine(folder, "Logs") + "\" /></OutputTypes>\n" +
                "  <LogTypes><LogType logLevel=\"Warning\" logNamespace=\"Symelor.Shared.Diagnostics.Tests\" /></LogTypes>\n</LoggerConfiguration>\n");
            return configuration;
        }
    }
}
