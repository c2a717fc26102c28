// Stand-in for the Simple MAPI wrapper (MAPI32.dll: MAPILogon, MAPISendMail) that SmartCom's
// NamespaceExtensionManager uses to mail files. There is no mail system here: a mail is written
// as a plain text message (To, Subject, body, one "Attachment:" line per file, the files copied
// beside it) into the folder named by the environment variable MAPI_STUB_OUTBOX. Without that
// setting Logon fails, as MAPI does without a mail profile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Symelor.Garlenor.SmartCom.NamespaceExtension
{
    public class Mapi
    {
        private readonly List<string> _Attachments = new List<string>();
        private readonly List<string> _Recipients = new List<string>();
        private string _Outbox;
        private string _Error = "";

        public bool Logon(IntPtr hwnd)
        {
            _Outbox = Environment.GetEnvironmentVariable("MAPI_STUB_OUTBOX");
            if (string.IsNullOrEmpty(_Outbox) || !Directory.Exists(_Outbox))
            {
                _Error = "No mail profile (MAPI_STUB_OUTBOX) set";
                return false;
            }
            return true;
        }

        public string Error()
        {
            return _Error;
        }

        public void Attach(string file)
        {
            _Attachments.Add(file);
        }

        public void AddRecip(string address, string name, bool copy)
        {
            _Recipients.Add((copy ? "Cc: " : "To: ") + (name == null ? address : name + " <" + address + ">"));
        }

        public bool Send(string subject, string message)
        {
            try
            {
                string folder = Path.Combine(_Outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"));
                Directory.CreateDirectory(folder);
                StringBuilder text = new StringBuilder();
                foreach (string recipient in _Recipients)
                {
                    text.AppendLine(recipient);
                }
                text.AppendLine("Subject: " + subject);
                foreach (string file in _Attachments)
                {
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
                    text.AppendLine("Attachment: " + Path.GetFileName(file));
                }
                text.AppendLine();
                text.AppendLine(message);
                File.WriteAllText(Path.Combine(folder, "message.txt"), text.ToString());
                return true;
            }
            catch (Exception exc)
            {
                _Error = exc.Message;
                return false;
            }
        }
    }
}
