using System;
using System.Collections.ObjectModel;
using System.Threading;
using CommandLine;
using CommandLine.Text;
using pclibCS;
using pclibCS.Protocol.Transactions;
using serverModelLib;

namespace CmdBase
{

/// <summary>
/// The work of one command, run by CommonCmd once the options are parsed and the server is connected.
/// </summary>
public interface ICommonCmd
{
	int Run(CommonCmd cmd, CommonOptions options);
}

/// <summary>
/// Exit codes of the commands. NO_ERROR is 0; every other value is a distinct failure.
/// </summary>
public enum CMD_ERTM_RET
{
	NO_ERROR = 0,
	BAD_ARGUMENTS,
	SERVER_NOT_CONNECTED,
	OUTPUT_FILE_CANNOT_CREATED,
	NO_INTERCOM_WAS_SPECIFIED,
	INTERCOM_NOT_FOUND,
	NO_LIFT8,
	TUNNEL_NOT_OPENED,
	INTERCOM_BUSY,
	ERR_LAST_TRANSACTION,
	SHAFT_NUM_NOT_FOUND,
	IMAGE_CANNOT_DOWNLOADED,
	IMAGE_CANNOT_DOWNLOADED_ONLY_EMERGENCY,
	DOWNLOAD_TIMEOUT,
}

/// <summary>
/// The options every command has; a command's own options derive from it.
/// </summary>
public class CommonOptions
{
	[Option('s', "server", Required = false, HelpText = "Address of the intercom server.")]
	public string Server { get; set; } = "localhost";

	[Option('d', "debug", Required = false, HelpText = "Prints debug lines.")]
	public bool Debug { get; set; }

	public virtual string GetUsage()
	{
		return HelpText.AutoBuild(this, current => HelpText.DefaultParsingErrorsHandler(this, current));
	}
}

public class CommonCmd
{
	private CommonOptions options;
	private bool progress;

	public static CommonCmd CreateInstance()
	{
		return new CommonCmd();
	}

	public ICommonCmd CustomCmd { get; set; }

	/// <summary>
	/// Parses args into options, connects to the server and runs CustomCmd. The result is also the
	/// process exit code.
	/// </summary>
	public int Run(string[] args, CommonOptions options)
	{
		this.options = options;
		int ret = Execute(args);
		Environment.ExitCode = ret;
		return ret;
	}

	private int Execute(string[] args)
	{
		bool help;
		bool parsed = Parser.ParseArguments(args, options, out help);
		if (help || !parsed)
		{
			Console.Write(options.GetUsage());
			return (int)(parsed ? CMD_ERTM_RET.NO_ERROR : CMD_ERTM_RET.BAD_ARGUMENTS);
		}

		Debug("Connecting to server '{0}'.", options.Server);
		if (!Server.Connect(options.Server))
		{
			SetConsoleColor(ConsoleColor.Red);
			WriteLine("Server '{0}' cannot be reached.", options.Server);
			ResetConsoleColor();
			return (int)CMD_ERTM_RET.SERVER_NOT_CONNECTED;
		}
		return CustomCmd.Run(this, options);
	}

	public void WriteLine(string format, params object[] args)
	{
		Console.WriteLine(format, args);
	}

	/// <summary>
	/// A line of the command's result; it goes where WriteLine writes.
	/// </summary>
	public void OutLine(string format, params object[] args)
	{
		WriteLine(format, args);
	}

	/// <summary>
	/// Printed only with --debug.
	/// </summary>
	public void Debug(string format, params object[] args)
	{
		if (options.Debug)
			WriteLine("DEBUG: " + format, args);
	}

	public void SetConsoleColor(ConsoleColor color)
	{
		Console.ForegroundColor = color;
	}

	public void ResetConsoleColor()
	{
		Console.ResetColor();
	}

	public IEntityRepository<T> GetRepository<T>()
	{
		return Server.GetRepository<T>();
	}

	public ObservableCollection<T> GetItems<T>(IEntityRepository<T> repository)
	{
		return new ObservableCollection<T>(repository.GetAll());
	}

	/// <summary>
	/// Between StartProgress and ResetProgress a wait that shows progress prints a dot on standard
	/// error at each poll.
	/// </summary>
	public void StartProgress()
	{
		progress = true;
	}

	public void ResetProgress()
	{
		if (progress)
			Console.Error.WriteLine();
		progress = false;
	}

	/// <summary>
	/// Polls every interval milliseconds while condition, which is handed the poll number, holds, at
	/// most count times; false when it still holds after that.
	/// </summary>
	public bool WaitForTransactions(int interval, int count, Func<int, bool> condition)
	{
		return Wait(false, interval, count, condition);
	}

	/// <summary>
	/// WaitForTransactions for the given transaction, with progress dots when showProgress is set.
	/// </summary>
	public bool WaitForTransaction(Transaction transaction, bool showProgress, int interval, int count, Func<int, bool> condition)
	{
		Debug("Waiting for {0} of '{1}'.", transaction.GetType().Name, transaction.RemotePath);
		return Wait(showProgress, interval, count, condition);
	}

	private bool Wait(bool showProgress, int interval, int count, Func<int, bool> condition)
	{
		for (int i = 0; i < count; i++)
		{
			if (!condition(i))
				return true;
			Thread.Sleep(interval);
			if (showProgress && progress)
				Console.Error.Write(".");
		}
		return !condition(count);
	}
}

}
