using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using CmdGetCameraImage;

namespace CmdGetCameraImage.Tests
{
    /// <summary>
    /// A stand-in server folder made for one test, and the built command run against it.
    /// </summary>
    public sealed class ServerFolder : IDisposable
    {
        private readonly List<object> lifts = new List<object>();
        private readonly Random random = new Random();

        public string Path { get; } = Directory.CreateTempSubdirectory("server").FullName;

        public string Output => System.IO.Path.Combine(Path, "out.jpg");

        /// <summary>
        /// The command's folder for temporary files (TMPDIR).
        /// </summary>
        public string Temp => Directory.CreateDirectory(System.IO.Path.Combine(Path, "tmp")).FullName;

        public void Lift(int id, string number, string liftId, string type = "LIFT_8",
            bool connected = true, bool busy = false, bool rescue = true)
        {
            lifts.Add(new { Id = id, tel_num = number, lift_id = liftId, lift_type = type, connected, busy, rescue });
        }

        /// <summary>
        /// Makes module k (zero-based) of the intercom with an image of random bytes, or with none when image is false.
        /// </summary>
        public byte[] Module(int id, int k, bool image = true)
        {
            string module = Directory.CreateDirectory(System.IO.Path.Combine(Path, id.ToString(), "module" + k)).FullName;
            if (!image)
                return null;
            var bytes = new byte[64];
            random.NextBytes(bytes);
            File.WriteAllBytes(System.IO.Path.Combine(module, "image.jpg"), bytes);
            return bytes;
        }

        /// <summary>
        /// Makes module k of the intercom with an image that never arrives: a named pipe that nothing writes.
        /// </summary>
        public void Stall(int id, int k)
        {
            string module = Directory.CreateDirectory(System.IO.Path.Combine(Path, id.ToString(), "module" + k)).FullName;
            Process.Start("mkfifo", System.IO.Path.Combine(module, "image.jpg")).WaitForExit();
        }

        /// <summary>
        /// Runs the command with the server option first; its exit code, and standard output and error together.
        /// </summary>
        public (int Code, string Text) Run(params string[] args)
        {
            File.WriteAllText(System.IO.Path.Combine(Path, "lifts.json"), JsonSerializer.Serialize(lifts));
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Path,
                Environment = { ["TMPDIR"] = Temp },
            };
            start.ArgumentList.Add(typeof(GetCameraImageCmd).Assembly.Location);
            start.ArgumentList.Add("-s");
            start.ArgumentList.Add(Path);
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            using (Process process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, text + error.Result);
            }
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
