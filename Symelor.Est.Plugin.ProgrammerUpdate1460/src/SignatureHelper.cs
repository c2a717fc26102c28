/*
 * Checks that a firmware package, which is a zip archive, holds a .bin payload whose .sig entry is
 * a valid RSA signature under either of two public keys embedded in the assembly. When the check
 * fails it tells the user in a message box. The keys are loaded once in the static constructor.
 * CheckAndShowMessage opens the archive, collects the payload and signature bytes with
 * GetEntryRawData and hands them to CheckSignature.
 */
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Globalization.Translation;
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460
{
   public static class SignatureHelper
   {
      private static RSACryptoServiceProvider? PublicCryptoProvider
      {
         get; set;
      }
      private static RSACryptoServiceProvider? PublicCryptoProvider2
      {
         get; set;
      }

      /// <summary>
      /// Each key is read as XML from an embedded text resource into its own RSA provider, once,
      /// before the class is first used.
      /// </summary>
      static SignatureHelper()
      {
         Assembly executingAssembly = Assembly.GetExecutingAssembly();
         StreamReader reader = new StreamReader(executingAssembly.GetManifestResourceStream("Symelor.Est.Plugin.ProgrammerUpdate1460.Resources.PublicOnlyKey.txt")!);

         PublicCryptoProvider = new RSACryptoServiceProvider();
         var publicKey = reader.ReadToEnd();
         PublicCryptoProvider.FromXmlString(publicKey);

         StreamReader reader2 = new StreamReader(executingAssembly.GetManifestResourceStream("Symelor.Est.Plugin.ProgrammerUpdate1460.Resources.PublicOnlyKey2.txt")!);
         PublicCryptoProvider2 = new RSACryptoServiceProvider();
         var publicKey2 = reader2.ReadToEnd();
         PublicCryptoProvider2.FromXmlString(publicKey2);
      }

      public static bool CheckAndShowMessage(string fullFileName)
      {
         try
         {
            byte[]? firmwareData = null;
            byte[]? signatureData = null;
            using (ZipArchive programmerFile = new ZipArchive(File.OpenRead(fullFileName)))
            {

               // Entry names are matched by suffix, ignoring case. If several entries share a
               // suffix, the one read last overwrites the earlier bytes. An archive that lacks
               // either kind of entry leaves that array null.
               foreach (ZipArchiveEntry entry in programmerFile.Entries)
               {
                  if (entry.Name.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase))
                  {
                     firmwareData = GetEntryRawData(entry);
                  }
                  else if (entry.Name.EndsWith(".sig", StringComparison.InvariantCultureIgnoreCase))
                  {
                     signatureData = GetEntryRawData(entry);
                  }
               }
            }

            // A null payload or signature reaches CheckSignature and yields false, so the user
            // sees the wrong-signature message rather than the invalid-file one.
            if (CheckSignature(firmwareData, signatureData))
            {
               return true;
            }

            MessageBox.Show(TranslationManager.Translate("WizardPdFwChooseFileNoOrWrongSignatureMsg"),
                                    TranslationManager.Translate("MainWindowApplicationName"),
                                    MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;
         }
         catch (Exception) // when a file could not be read
         {
            MessageBox.Show(TranslationManager.Translate("WizardPdFwChooseFileFileInvalidMsg"),
                                    TranslationManager.Translate("MainWindowApplicationName"),
                                    MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;
         }
      }

      private static byte[] GetEntryRawData(ZipArchiveEntry entry)
      {
         // Sizes the buffer from the entry's uncompressed length. It loops because Stream.Read may
         // return fewer bytes than asked, and it stops when the buffer is full or the stream ends.
         // A stream that ends early leaves trailing zero bytes.
         byte[] firmwareData = new byte[entry.Length];
         using (Stream entryFileStream = entry.Open())
         {
            int offset = 0;
            int read;
            while (offset < firmwareData.Length && (read = entryFileStream.Read(firmwareData, offset, firmwareData.Length - offset)) > 0)
            {
               offset += read;
            }
         }

         return firmwareData;
      }

      private static bool CheckSignature(byte[]? firmwareData, byte[]? signatureData)
      {
         if (firmwareData != null && signatureData != null)
         {
            // The second key is tried first, then the first, and a match with either accepts the
            // file. Both checks use SHA-1 as the digest over the whole payload.
            if (PublicCryptoProvider2!.VerifyData(firmwareData, new SHA1CryptoServiceProvider(), signatureData))
            {
               return true;
            }

            if (PublicCryptoProvider!.VerifyData(firmwareData, new SHA1CryptoServiceProvider(), signatureData))
            {
               return true;
            }
         }
         return false;
      }
   }
}
