/*
 * These tests run the built command as a separate process against a temporary server folder made
 * by ServerFolder, then check its exit code, its combined standard output and error, and the saved
 * file. Each test declares lifts and camera modules first, because Run writes lifts.json only when
 * it is called. Run also passes "-s" and the folder ahead of the test's arguments. Disposing the
 * folder deletes it.
 */
using System.IO;
using CmdBase;
using Xunit;

namespace CmdGetCameraImage.Tests
{
    public class DownloadTests
    {
        [Fact]
        public void DownloadsModuleZeroByContactNumber()
        {
            using var server = new ServerFolder();
            server.Lift(1, "1001", "A");
            byte[] image = server.Module(1, 0);
            server.Module(1, 1);
            // With no "-n" option, module 0 is expected, even though module 1 also exists.
            var (code, text) = server.Run("-o", server.Output, "1001");

            Assert.Equal((int)CMD_ERTM_RET.NO_ERROR, code);
            Assert.Contains("Image was successfully downloaded and saved to '" + server.Output + "'", text);
            Assert.Equal(image, File.ReadAllBytes(server.Output));
        }

        [Fact]
        public void IdentificationPicksTheLiftAmongThoseSharingTheNumber()
        {
            using var server = new ServerFolder();
            server.Lift(1, "1001", "A");
            server.Lift(2, "1001", "B");
            server.Module(1, 0);
            byte[] image = server.Module(2, 0);
            // Both lifts have the number 1001, and the part after the colon matches lift_id "B".
            // So lift 2's image is expected rather than lift 1's.
            var (code, _) = server.Run("-o", server.Output, "1001:B");

            Assert.Equal((int)CMD_ERTM_RET.NO_ERROR, code);
            Assert.Equal(image, File.ReadAllBytes(server.Output));
        }

        [Fact]
        public void ModuleNumberIsSentZeroBased()
        {
            using var server = new ServerFolder();
            server.Lift(1, "1001", "A");
            server.Module(1, 0);
            server.Module(1, 1);
            byte[] image = server.Module(1, 2);
            server.Module(1, 3);
            // The user passes "-n 3", and the module made with k = 2 is expected, so the user's
            // number is one-based.
            var (code, _) = server.Run("-o", server.Output, "-n", "3", "1001");

            Assert.Equal((int)CMD_ERTM_RET.NO_ERROR, code);
            Assert.Equal(image, File.ReadAllBytes(server.Output));
        }

        [Fact]
        public void TimeoutRemovesTheModuleNumberFile()
        {
            using var server = new ServerFolder();
            server.Lift(1, "1001", "A");
            // The image of module 1 is a named pipe that nothing writes, so reading it blocks
            // until the command times out; "-n 2" selects that module.
            server.Stall(1, 1);
            var (code, text) = server.Run("-o", server.Output, "-n", "2", "1001");

            Assert.Equal((int)CMD_ERTM_RET.DOWNLOAD_TIMEOUT, code);
            Assert.Contains("Image cannot be downloaded.", text);
            // Getting Temp creates the folder if it is missing, so this also holds when the
            // command never wrote there.
            Assert.Empty(Directory.GetFiles(server.Temp));
        }

        /// <summary>
        /// The rows cover an unknown number, a lift type other than LIFT_8, and a lift that is not
        /// connected.
        /// </summary>
        [Theory]
        [InlineData("9999", "LIFT_8", true, CMD_ERTM_RET.INTERCOM_NOT_FOUND, "Intercom '9999' was not found.")]
        [InlineData("1001", "UNKNOWN", true, CMD_ERTM_RET.NO_LIFT8, "type is not")]
        [InlineData("1001", "LIFT_8", false, CMD_ERTM_RET.TUNNEL_NOT_OPENED, "Tunnel was not opened.")]
        public void IntercomThatCannotBeReachedIsReported(string intercom, string type, bool connected, CMD_ERTM_RET expected, string message)
        {
            using var server = new ServerFolder();
            server.Lift(1, "1001", "A", type, connected);
            server.Module(1, 0);
            var (code, text) = server.Run("-o", server.Output, intercom);

            Assert.Equal((int)expected, code);
            Assert.Contains(message, text);
            Assert.Contains("Image cannot be downloaded.", text);
        }

        [Fact]
        public void TransactionErrorsGetTheirOwnCodes()
        {
            using var server = new ServerFolder();
            server.Lift(1, "1001", "A");
            server.Lift(2, "1002", "B", rescue: false);
            server.Lift(3, "1003", "C", busy: true);
            server.Lift(4, "1004", "D");
            server.Module(1, 0);
            server.Module(1, 1, image: false);
            server.Module(2, 0);
            server.Module(3, 0);

            // All cases share one folder. In order, they hit: a module past the last one, a module
            // folder with no image, rescue off, busy with or without "-n", and a lift with no
            // module folders.
            foreach (var (args, expected, message) in new (string[], CMD_ERTM_RET, string)[]
            {
                (new[] { "-n", "4", "1001" }, CMD_ERTM_RET.SHAFT_NUM_NOT_FOUND, "Camera module number '4' was not found."),
                (new[] { "-n", "2", "1001" }, CMD_ERTM_RET.IMAGE_CANNOT_DOWNLOADED, "Image cannot be downloaded from the camera."),
                (new[] { "1002" }, CMD_ERTM_RET.IMAGE_CANNOT_DOWNLOADED_ONLY_EMERGENCY, "only during active rescue process"),
                (new[] { "1003" }, CMD_ERTM_RET.INTERCOM_BUSY, "Intercom is busy. Try later."),
                (new[] { "-n", "1", "1003" }, CMD_ERTM_RET.INTERCOM_BUSY, "Intercom is busy. Try later."),
                (new[] { "1004" }, CMD_ERTM_RET.ERR_LAST_TRANSACTION, "Image was not downloaded, error ( 2, 'Camera module 0 was not found.')"),
            })
            {
                // These runs pass no "-o", so only the code and the messages are checked.
                var (code, text) = server.Run(args);
                Assert.Equal((int)expected, code);
                Assert.Contains(message, text);
            }
        }
    }
}
