using System;

namespace Symelor.Est.Configuration
{
   /// <summary>
   /// The password of the download server is stored encrypted in AppConfiguration.xml. The
   /// encryption is not part of this source, so it is not decoded here.
   /// </summary>
   public static class DownloadServerLoginEncryption
   {
      /// <summary>
      /// Always throws: AppConfiguration then leaves DownloadServerData unset when a password is
      /// given.
      /// </summary>
      public static string Decrypt(string encryptedPassword)
      {
         throw new NotSupportedException("The download server password cannot be decrypted.");
      }
   }
}
