/*
 * Runs the camera-image command with chosen arguments against a server folder and checks the exit
 * code and printed text for help, each early failure and bad arguments; the using disposes each
 * test's folder when the test ends.
 */
using System.IO;
using CmdBase;
using Xunit;

namespace CmdGetCameraImage.Tests
{
    public class CommandFrameTests
    {
        [Fact]
        public void HelpPrintsHeadingUsageAndOptions()
        {
            using var server = new ServerFolder();
            // --help parses cleanly, so Execute prints the usage and returns NO_ERROR before
            // connecting to a server.
            var (code, text) = server.Run("--help");

            Assert.Equal((int)CMD_ERTM_RET.NO_ERROR, code);
            Assert.Contains("CmdGetCameraImage 5.0", text);
            Assert.Contains("Usage: CmdGetCameraImage [Options] intercom_contact_number | intercom_contact_number:identification", text);
            Assert.Contains("-o, --Output-file", text);
            Assert.Contains("-n, --Camera-module-number 1 - 8", text);
        }

        [Fact]
        public void NoIntercomIsReported()
        {
            using var server = new ServerFolder();
            server.Lift(1, "1001", "A");
            // -o takes the next argument as its value, which leaves no positional argument for the
            // intercom.
            var (code, text) = server.Run("-o", server.Output);

            Assert.Equal((int)CMD_ERTM_RET.NO_INTERCOM_WAS_SPECIFIED, code);
            Assert.Contains("No intercom was specified.", text);
        }

        [Fact]
        public void OutputThatCannotBeCreatedIsReported()
        {
            using var server = new ServerFolder();
            server.Lift(1, "1001", "A");
            string output = Path.Combine(server.Path, "missing", "out.jpg");
            var (code, text) = server.Run("-o", output, "1001");

            Assert.Equal((int)CMD_ERTM_RET.OUTPUT_FILE_CANNOT_CREATED, code);
            Assert.Contains("File '" + output + "' cannot be created.", text);
        }

        /// <summary>
        /// "x" fails Convert.ChangeType and becomes an OptionException with this message; "--bogus"
        /// comes back unparsed and starts with a dash, so it counts as unknown.
        /// </summary>
        [Theory]
        [InlineData("'x' is not a valid value of option -n, --Camera-module-number.", "-n", "x", "1001")]
        [InlineData("Unknown option '--bogus'.", "--bogus", "1001")]
        public void BadArgumentsPrintUsageWithTheError(string error, params string[] args)
        {
            using var server = new ServerFolder();
            // ParseArguments returns false here, so Execute prints the usage with the kept errors
            // and returns BAD_ARGUMENTS.
            var (code, text) = server.Run(args);

            Assert.Equal((int)CMD_ERTM_RET.BAD_ARGUMENTS, code);
            Assert.Contains(error, text);
            Assert.Contains("Usage: CmdGetCameraImage", text);
        }

        [Fact]
        public void ServerThatCannotBeReachedIsReported()
        {
            using var server = new ServerFolder();
            string missing = Path.Combine(server.Path, "missing");
            // Server.Connect looks for lifts.json in the addressed folder, and a folder that
            // doesn't exist has none.
            var (code, text) = server.Run("-s", missing, "1001");

            Assert.Equal((int)CMD_ERTM_RET.SERVER_NOT_CONNECTED, code);
            Assert.Contains("Server '" + missing + "' cannot be reached.", text);
        }
    }
}
