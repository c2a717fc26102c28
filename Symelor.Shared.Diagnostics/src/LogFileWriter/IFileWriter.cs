/*
 * File sink the logger drives: Create opens a file, Write appends items until Close, and
 * GetCurrentLogInfo reports the cached recent entries.
 */
namespace Symelor.Shared.Diagnostics.LogFileWriter
{
    internal interface IFileWriter
    {
        void Create(string fullFileName);

        void Close();

        void Write(LogItem logItem);
        string FullFileName { get; }
    	void EnableAesEncryption(string aesKey, string aesIv, int aesKeySize);

		void DisableAesEncryption();

		LogInfo GetCurrentLogInfo();

		int? MaxNumberOfChachedLogEntries { get; set; }
    }
}
