/*
 * Downloads a camera image from an intercom through a tunnel and saves it to a local file. Program
 * builds a CommonCmd, registers GetCameraImageCmd as its custom command, and passes the raw
 * arguments with a fresh Options. Run first checks that the output path can be created, then looks
 * up the first named intercom among the LIFT entities and requires it to be of type LIFT_8. It
 * opens a tunnel and starts a persistent sequence that can write a module number to /proc/camera
 * and then reads /proc/camera into the output file. Flags set by callbacks are polled by the wait
 * calls, and every outcome is returned as a CMD_ERTM_RET code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using System.Reflection;
using System.IO;
using serverModelLib;
using serverModelLib.Model;
using CommandLine;
using CommandLine.Text;
using CmdBase;
using pclibCS;
using pclibCS.External;
using pclibCS.Protocol;
using pclibCS.Protocol.Transactions;
using pclibCS.Generated.GeneratedTables;
using pclibCS.DbModel;


namespace CmdGetCameraImage
{

public class GetCameraImageCmd : ICommonCmd
{
	public int Run(CommonCmd cmd, CommonOptions options)
	{
		int ret = (int)CMD_ERTM_RET.NO_ERROR;
		FileInfo module_number_file = null;
		bool? tunnel_opened;
		bool downloading;
		bool success;

		try
		{
			// Creating and then deleting the file tests early that the path is writable, before
			// any network work; any existing file at that path is deleted here.
			using (File.Create(((Options)options).OutputPath))
			{}
			File.Delete(((Options)options).OutputPath);
		}
		catch
		{
			cmd.WriteLine("File '{0}' cannot be created.", ((Options)options).OutputPath);
			return (int)CMD_ERTM_RET.OUTPUT_FILE_CANNOT_CREATED;
		}

		if (((Options)options).Intercoms.Count == 0)
		{
			cmd.SetConsoleColor(ConsoleColor.Red);
			cmd.WriteLine("No intercom was specified.");
			cmd.ResetConsoleColor();
			return (int)CMD_ERTM_RET.NO_INTERCOM_WAS_SPECIFIED;
		}

		IList<string> intercoms = ((Options)options).Intercoms;

		cmd.Debug("Downloading process starts.");

		IEntityRepository<LIFT> lf = cmd.GetRepository<LIFT>();
		ObservableCollection<LIFT> itc = cmd.GetItems(lf);
		IEnumerable<LIFT> intercom_filtered = null;
		// Only the first positional value is used: "12345:A" matches tel_num "12345" and lift_id
		// "A", while "12345" matches on tel_num alone, and parts after a second colon are ignored.
		if (intercoms[0].Contains(':'))
		{
			string[] id = intercoms[0].Split(':');
			intercom_filtered = itc.Where(x => x.tel_num.tel_num == id[0] && x.lift_id == id[1]);
		}
		else
			intercom_filtered = itc.Where(x => x.tel_num.tel_num == intercoms[0]);

		// When several LIFT entities match, the first one in the list is the one used.
		if (intercom_filtered.Count() == 0)
		{
			cmd.OutLine("Intercom '{0}' was not found.", intercoms[0]);
			ret = (int)CMD_ERTM_RET.INTERCOM_NOT_FOUND;
		}
		else if (intercom_filtered.ToList()[0].lift_type != GenLIFT_TYPE.LIFT_8)
		{
			cmd.OutLine("Intercom '{0}' type is not BRILEVIO Lift8.", intercoms[0]);
			ret = (int)CMD_ERTM_RET.NO_LIFT8;
		}
		else
		{
			downloading = true;
			success = false;
			// The completion callback sets success only when the sequence reports success, and
			// always clears downloading, which ends the wait predicate further down; the other
			// callbacks do nothing.
			Sequence sequence = new Sequence(persistent: true, a =>
			{
				if (a.Success) success = true;
				downloading = false;
			}, (a, b, c) => { }, null, (a, b) => { });

			tunnel_opened = null;
			Tunnel tunnel = new Tunnel();
			// tunnel_opened stays null until the Open callback reports a result.
			tunnel.Open(intercom_filtered.ToList()[0].Id, b => { tunnel_opened = b; });

			cmd.WaitForTransactions(100, 100, a => tunnel_opened == null);
			// A null value means no callback arrived while waiting, and it is treated the same as
			// a refused tunnel.
			if (!tunnel_opened.HasValue || !tunnel_opened.Value)
			{
				cmd.OutLine("Tunnel was not opened. Intercom is busy or not connected to the server.");
				ret = (int)CMD_ERTM_RET.TUNNEL_NOT_OPENED;
			}
			else
			{
				cmd.Debug("Tunnel was successfully opened.");
				Thread.Sleep(100);

				if (((Options)options).ShaftNumber > 0)
				{
					cmd.WriteLine("Shaft number set to {0}", ((Options)options).ShaftNumber);
					// The option is 1-based but the module number is written 0-based, so -n 3
					// writes "2" into a temporary file that is sent to /proc/camera before the
					// receive.
					module_number_file = new FileInfo(Path.GetTempFileName()) {Attributes = FileAttributes.Temporary};
					using (StreamWriter sw = module_number_file.CreateText())
					{
						sw.Write(((Options)options).ShaftNumber - 1);
					}
					sequence.Add(new SendFile("/proc/camera", module_number_file.FullName));
				}

				sequence.Tunnel = tunnel;
				sequence.Add(new RecvFile("/proc/camera", ((Options)options).OutputPath));
				sequence.Start();

				Console.Error.Write("Downloading image.");
				cmd.StartProgress();

				// RecvFile is the second transaction when a SendFile was queued ahead of it, and
				// the first one otherwise.
				int recv_tran_id = ((Options)options).ShaftNumber > 0 ? 1 : 0;

				// A false result is treated as a timeout; true means the sequence finished,
				// successfully or not.
				if (cmd.WaitForTransaction(sequence.Transactions[recv_tran_id], true, 100, 60, a => downloading))
				{
					cmd.ResetProgress();

					if (success)
						cmd.WriteLine("Image was successfully downloaded and saved to '{0}'", ((Options)options).OutputPath);
					else
					{
						cmd.SetConsoleColor(ConsoleColor.Red);

						// A failed SendFile is reported before the receive's error, because the
						// receive could not have selected the right module.
						if (recv_tran_id > 0 && sequence.Transactions[0].Error)
						{
							if (sequence.Transactions[0].ErrorCode == (int)ELnDpErrorCodes.Busy)
							{
								cmd.WriteLine("Image was not downloaded. Intercom is busy. Try later.");
								ret = (int)CMD_ERTM_RET.INTERCOM_BUSY;
							} else
							{
								PrintErr(cmd, sequence, 0);
								ret = (int)CMD_ERTM_RET.ERR_LAST_TRANSACTION;
							}
						} else
						{
							// FileNotFound and IoError get module-specific messages only when a
							// module number was given; without one they fall back to the generic
							// transaction error.
							switch ((ELnDpErrorCodes) sequence.Transactions[recv_tran_id].ErrorCode)
							{
								case ELnDpErrorCodes.FileNotFound:
									if (((Options)options).ShaftNumber > 0)
									{
										ret = (int)CMD_ERTM_RET.SHAFT_NUM_NOT_FOUND;
										cmd.WriteLine("Image was not downloaded. Camera module number '{0}' was not found. " +
										              "Check if the camera module is correctly connected.",
											((Options) options).ShaftNumber);
									}
									else
									{
										PrintErr(cmd, sequence, recv_tran_id);
										ret = (int)CMD_ERTM_RET.ERR_LAST_TRANSACTION;
									}
									break;
								case ELnDpErrorCodes.IoError:
									if (((Options) options).ShaftNumber > 0)
									{
										ret = (int)CMD_ERTM_RET.IMAGE_CANNOT_DOWNLOADED;
										cmd.WriteLine("Image was not downloaded. Image cannot be downloaded " +
										              "from the camera. Check if the camera is correctly connected to camera module.");
									}
									else
									{
										PrintErr(cmd, sequence, recv_tran_id);
										ret = (int)CMD_ERTM_RET.ERR_LAST_TRANSACTION;
									}
									break;
								case ELnDpErrorCodes.EmergencyActive:
									ret = (int)CMD_ERTM_RET.IMAGE_CANNOT_DOWNLOADED_ONLY_EMERGENCY;
									cmd.WriteLine("Image was not downloaded. Camera image can be downloaded only during active rescue process.");
									break;
								case ELnDpErrorCodes.Busy:
									ret = (int)CMD_ERTM_RET.INTERCOM_BUSY;
									cmd.WriteLine("Image was not downloaded. Intercom is busy. Try later.");
									break;
								default:
									PrintErr(cmd, sequence, recv_tran_id);
									ret = (int)CMD_ERTM_RET.ERR_LAST_TRANSACTION;
									break;
							}
						}
						cmd.ResetConsoleColor();
					}

					Thread.Sleep(100);
					tunnel.Close(null);
					Thread.Sleep(1000);
					// The temp file holding the module number is removed after the tunnel is closed.
					if(module_number_file != null)
						File.Delete(module_number_file.FullName);
					// Every path that finished the sequence returns here and skips the shared
					// failure message below.
					return ret;
				}
				else
				{
					// Timeout closes the tunnel, removes the module-number file and falls through to
					// the shared failure message below.
					ret = (int)CMD_ERTM_RET.DOWNLOAD_TIMEOUT;
					tunnel.Close(null);
					if(module_number_file != null)
						File.Delete(module_number_file.FullName);
				}
			}
		}
		// Reached after an unknown intercom, a wrong intercom type, a failed tunnel or a timeout;
		// ret already holds the specific code.
		cmd.SetConsoleColor(ConsoleColor.Red);
		cmd.WriteLine("Image cannot be downloaded.");
		cmd.ResetConsoleColor();
		Thread.Sleep(100);
		return ret;
	}

	/// <summary>
	/// The format indices put ErrorCode first and ErrorString second in the printed message.
	/// </summary>
	private static void PrintErr(CommonCmd cmd, Sequence sequence, int tran_id)
	{
		cmd.WriteLine("Image was not downloaded, error ( {1}, '{0}')",
			sequence.Transactions[tran_id].ErrorString,
			sequence.Transactions[tran_id].ErrorCode);
	}
}

public class Options : CmdBase.CommonOptions
{
	/// <summary>
	/// Positional arguments not bound to any option are collected here as intercom identifiers.
	/// </summary>
	[ValueList(typeof (List<string>))]
	public IList<string> Intercoms { get; set; }

	[Option('o', "Output-file", Required = false, HelpText = "File name of the output file.")]
	public String OutputPath { get; set; }

	/// <summary>
	/// A value of 0 (the default) means no module is selected, so the sequence only receives the
	/// file.
	/// </summary>
	[Option('n', "Camera-module-number", Required = false, MetaValue = "1 - 8",
		HelpText = "Image will be downloaded from the module specified by this option.")]
	public int ShaftNumber { get; set; }

	public Options()
	{
		OutputPath = "camera-image.jpg";
		ShaftNumber = 0;
	}

	[HelpOption]
	public override string GetUsage()
	{
		// The usage line takes the entry assembly's description as the program name, and the
		// heading combines its product name with the library version.
		var help = HelpText.AutoBuild(this, current => HelpText.DefaultParsingErrorsHandler(this, current));
		help.AdditionalNewLineAfterOption = true;
		help.AddPreOptionsLine(String.Format("Usage: {0} [Options] intercom_contact_number | intercom_contact_number:identification",
			((AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(),
				typeof(AssemblyDescriptionAttribute))).Description));
		help.Heading = String.Format("{0} {1}",
			((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyProductAttribute))).Product,
			L8Version.L8Version.Version5);
		return help;
	}
}

class Program
{
	static void Main(string[] args)
	{
		var cmd = CommonCmd.CreateInstance();
		cmd.CustomCmd = new GetCameraImageCmd();

		cmd.Run(args, new Options());
	}
}

}
