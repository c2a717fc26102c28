/*
 * Builds firmware packages as zip files in the temp folder and checks them in two stages.
 * ProgrammerPackage.IsProgrammerFirmwareFile judges which entries a package holds.
 * SignatureHelper's private static CheckSignature, reached by reflection, judges the .bin bytes
 * against a signature. The signature comes from a fresh RSA key made in the test, so the rule
 * check passes while the signature check fails, with and without a .sig entry. Every package file
 * is deleted in a finally block, whether the assertions pass or not.
 */
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using Symelor.Garlenor.PumoriController.Updating;
using Xunit;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460.Tests
{
   /// <summary>
   /// What StepChooseFile.OnNext checks before it looks for the programmer: the package rule, then
   /// the signature of the .bin against the two public keys the plug-in ships. Those keys have no
   /// private halves, so every package is refused. SignatureHelper.CheckAndShowMessage shows a
   /// MessageBox (WPF) on refusal, so its check is called directly.
   /// </summary>
   public class SignatureTests
   {
      [Theory]
      [InlineData(true)]
      [InlineData(false)]
      public void PackageFollowsTheRuleButItsSignatureIsRefused(bool withSignature)
      {
         // A seeded Random gives the same 4096 bytes on every run, so a failure repeats with the
         // same image.
         byte[] firmware = new byte[4096];
         new System.Random(1460).NextBytes(firmware);
         byte[] signature;
         // A new 2048-bit key on each run: its signature is valid for that key only, not for any
         // key the plug-in ships.
         using (var testKey = new RSACryptoServiceProvider(2048))
         {
            signature = testKey.SignData(firmware, new SHA1CryptoServiceProvider());
            // Verifying with the same key shows the signature itself is well formed, so the
            // refusal below does not come from broken signature bytes.
            Assert.True(testKey.VerifyData(firmware, new SHA1CryptoServiceProvider(), signature));
         }

         // GetRandomFileName keeps runs apart; the name starts with BPD_ and ends in .zip, e.g.
         // BPD_x3k1q2ab.c0z.zip.
         string package = Path.Combine(Path.GetTempPath(), "BPD_" + Path.GetRandomFileName() + ".zip");
         try
         {
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
               Write(zip, "BPD_1460.bin", firmware);
               Write(zip, "BPD_1460.g", new byte[] { 1, 2, 3 });
               Write(zip, "BPD_1460.csv", System.Text.Encoding.ASCII.GetBytes("Key;Text\r\n"));
               // Without the flag the package has no .sig entry, and the rule check below still
               // passes.
               if (withSignature)
               {
                  Write(zip, "BPD_1460.sig", signature);
               }
            }

            Assert.True(ProgrammerPackage.IsProgrammerFirmwareFile(package));
            // A missing .sig is passed as a null signature; both cases must be refused.
            Assert.False(CheckSignature(firmware, withSignature ? signature : null));
         }
         finally
         {
            File.Delete(package);
         }
      }

      [Fact]
      public void PackageWithoutImageBreaksTheRule()
      {
         string package = Path.Combine(Path.GetTempPath(), "BPD_" + Path.GetRandomFileName() + ".zip");
         try
         {
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
               Write(zip, "BPD_1460.bin", new byte[16]);
               Write(zip, "BPD_1460.csv", new byte[16]);
               Write(zip, "BPD_1460.sig", new byte[256]);
            }

            // Unlike the packages above, this one has no .g entry, and the rule refuses it.
            Assert.False(ProgrammerPackage.IsProgrammerFirmwareFile(package));
         }
         finally
         {
            File.Delete(package);
         }
      }

      private static bool CheckSignature(byte[] firmware, byte[] signature)
      {
         // If the method is renamed or its binding flags no longer match, GetMethod returns null
         // and the Invoke below throws.
         MethodInfo check = typeof(SignatureHelper).GetMethod("CheckSignature", BindingFlags.NonPublic | BindingFlags.Static);
         return (bool)check.Invoke(null, new object[] { firmware, signature });
      }

      private static void Write(ZipArchive zip, string name, byte[] data)
      {
         // The using closes each entry's stream before the next CreateEntry; a zip archive in
         // create mode writes one entry at a time.
         using (Stream stream = zip.CreateEntry(name).Open())
         {
            stream.Write(data, 0, data.Length);
         }
      }
   }
}
