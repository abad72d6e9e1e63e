// Stand-in for pclibCS's file transactions with an intercom. The intercom's /proc/camera is simulated
// from the stand-in server folder: writing a module number to it selects that camera module, reading
// it gives the selected module's image, <Id>/module<k>/image.jpg.
using System;
using System.IO;
using pclibCS.External;
using serverModelLib.Model;

namespace pclibCS.Protocol.Transactions
{
    public abstract class Transaction
    {
        internal const string Camera = "/proc/camera";

        protected Transaction(string remotePath, string localPath)
        {
            RemotePath = remotePath;
            LocalPath = localPath;
        }

        public string RemotePath { get; }
        public string LocalPath { get; }
        public bool Error { get; private set; }
        public int ErrorCode { get; private set; }
        public string ErrorString { get; private set; }

        internal void Fail(ELnDpErrorCodes code, string text)
        {
            Error = true;
            ErrorCode = (int)code;
            ErrorString = text;
        }

        internal abstract void Run(IntercomState intercom, Action<Transaction, long, long> progress);
    }

    /// <summary>
    /// Sends the local file to the intercom.
    /// </summary>
    public class SendFile : Transaction
    {
        public SendFile(string remotePath, string localPath) : base(remotePath, localPath) { }

        internal override void Run(IntercomState intercom, Action<Transaction, long, long> progress)
        {
            string text = File.ReadAllText(LocalPath);
            if (!int.TryParse(text.Trim(), out intercom.CameraModule))
                Fail(ELnDpErrorCodes.IoError, "'" + text + "' is not a camera module number.");
            progress?.Invoke(this, text.Length, text.Length);
        }
    }

    /// <summary>
    /// Receives a file of the intercom into the local file.
    /// </summary>
    public class RecvFile : Transaction
    {
        public RecvFile(string remotePath, string localPath) : base(remotePath, localPath) { }

        internal override void Run(IntercomState intercom, Action<Transaction, long, long> progress)
        {
            string module = Path.Combine(Server.Folder, intercom.Id.ToString(), "module" + intercom.CameraModule);
            string image = Path.Combine(module, "image.jpg");
            if (!intercom.rescue)
                Fail(ELnDpErrorCodes.EmergencyActive, "The camera is available only while a rescue process is active.");
            else if (!Directory.Exists(module))
                Fail(ELnDpErrorCodes.FileNotFound, "Camera module " + intercom.CameraModule + " was not found.");
            else if (!File.Exists(image))
                Fail(ELnDpErrorCodes.IoError, "Camera module " + intercom.CameraModule + " gives no image.");
            else
            {
                File.Copy(image, LocalPath, true);
                long length = new FileInfo(LocalPath).Length;
                progress?.Invoke(this, length, length);
            }
        }
    }
}
