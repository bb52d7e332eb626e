/*
 * Supplies the generic IPC service base with a singleton and with an adapter that binds it to
 * IpcCommand and IpcResult. The adapter maps the generic processed, failed and timeout outcomes to
 * enum values and converts results to and from int. It hands command serialization to the command
 * struct itself, recognises and builds ping commands, and routes invocations through SafeInvoker.
 */
using System;
using System.IO;
using Devart.Common.Ipc;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Ipc
{
	#region IPCService
	public class IPCService : IPCServiceBase<IpcCommand, IpcResult>
	{
		#region constructor
		private IPCService()
			: base(new CodeCompareIpcAdapter())
		{
		}
		#endregion

		#region Instance
		public static IPCService _instance;
		/// <summary>
		/// Created on first access; every later access returns that same instance, built around one
		/// adapter.
		/// </summary>
		public static IPCService Instance => _instance ?? (_instance = new IPCService());
		#endregion

		#region CodeCompareIpcAdapter
		public class CodeCompareIpcAdapter : IIpcAdapter<IpcCommand, IpcResult>
		{
			public CodeCompareIpcAdapter()
			{
			}

			#region IIpcAdapter Members
			public IpcResult GetProcessedResult()
			{
				return IpcResult.Processed;
			}

			public IpcResult GetFailedResult()
			{
				return IpcResult.Failed;
			}

			public IpcResult GetTimeoutResult()
			{
				return IpcResult.Timeout;
			}

			public bool AreResultsEqual(IpcResult result1, IpcResult result2)
			{
				return (result1 == result2);
			}

			public object SafeInvoke(Delegate method, params object[] args)
			{
				return SafeInvoker.Invoke(method, args);
			}

			public void BeginInvoke(Delegate method, params object[] args)
			{
				SafeInvoker.BeginInvoke(method, args);
			}

			public void SerializeCommand(Stream stream, ref IpcCommand command)
			{
				command.Serialize(stream);
			}

			/// <summary>
			/// IpcCommand is a struct, so the ref parameter lets Deserialize overwrite the caller's
			/// variable; a by-value parameter would fill only a discarded copy.
			/// </summary>
			public void DeserializeCommand(Stream stream, ref IpcCommand command)
			{
				command.Deserialize(stream);
			}

			/// <summary>
			/// Same text as the literal prefix that IpcCommand.Deserialize passes to
			/// PipeIdentifier.Parse.
			/// </summary>
			public string GetPipePrefix()
			{
				return IpcCommand.PipePrefix;
			}

			/// <summary>
			/// ResultToInt and IntToResult are plain enum casts, so an int with no matching
			/// IpcResult member becomes an unnamed enum value, not an error.
			/// </summary>
			public int ResultToInt(IpcResult result)
			{
				return (int)result;
			}

			public IpcResult IntToResult(int value)
			{
				return (IpcResult)value;
			}

			public bool IsPingCommand(ref IpcCommand command)
			{
				return (command.CommandType == IpcCommandType.Ping);
			}

			public IpcCommand GetPingCommand()
			{
				return new IpcCommand(IpcCommandType.Ping);
			}

			/// <summary>
			/// Yields the enum member name, for example Ping, or the number as text for a value
			/// outside the enum.
			/// </summary>
			public string GetCommandName(ref IpcCommand command)
			{
				return command.CommandType.ToString();
			}

			public AppCloseListenerBase GetAppCloseListener()
			{
				return AppCloseListener.Instance;
			}
			#endregion IIpcAdapter Members
		}
		#endregion CodeCompareIpcAdapter
	}
	#endregion IPCService
}
