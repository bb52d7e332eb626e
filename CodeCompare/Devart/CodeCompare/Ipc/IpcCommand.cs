/*
 * Carries one message between processes as a value type: a command type, a result, an optional
 * listener pipe, flags and exactly four compared-item slots. Serialize writes the fields in a
 * fixed order with BinaryWriter, and Deserialize reads them back in that same order, so the two
 * must always change together. Null strings are written as empty strings, so they come back empty
 * rather than null. The item array is reference-typed, so copies of the struct share the same
 * slots.
 */
using System.IO;
using System.Runtime.InteropServices;
using Devart.Common.Ipc;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Ipc
{
	#region IpcCommand
	public struct IpcCommand
	{
		public const string PipePrefix = "CodeCompare";

		/// <summary>
		/// Each public constructor chains to the private one; defaults are no listener, no waiting,
		/// activation allowed, Auto layout and result NotSupported.
		/// </summary>
		public IpcCommand(IpcCommandType commandType)
			: this(commandType, null, false, false, IpcResult.NotSupported)
		{
		}

		public IpcCommand(IpcCommandType commandType, string filePath)
			: this(commandType, null, false, false, IpcResult.NotSupported)
		{
			// The path goes into the first of the four slots; the other three stay
			// ComparedItemInfo.Empty.
			this.items[0].FileName = filePath;
		}

		public IpcCommand(IpcCommandType commandType, IpcResult result)
			: this(commandType, null, false, false, result)
		{
		}

		public IpcCommand(IpcCommandType commandType, PipeIdentifier listener, bool shouldWait)
			: this(commandType, listener, shouldWait, false, IpcResult.NotSupported)
		{
		}

		public IpcCommand(IpcCommandType commandType, PipeIdentifier listener, bool shouldWait, bool noActivate)
			: this(commandType, listener, shouldWait, noActivate, IpcResult.NotSupported)
		{
		}

		/// <summary>
		/// Calling this() first zero-initialises every backing field, which the struct must have
		/// before its property setters can be used.
		/// </summary>
		private IpcCommand(IpcCommandType commandType, PipeIdentifier listener, bool shouldWait, bool noActivate, IpcResult result)
			: this()
		{
			CommandType = commandType;
			Listener = listener;
			ShouldWait = shouldWait;
			Result = result;
			Layout = ComparisonLayout.Auto;
			NoActivate = noActivate;
			// Four slots, matching the marshalling SizeConst and the fixed loop count in
			// Deserialize.
			this.items = new ComparedItemInfo[4];
			for (int i = 0; i < this.items.Length; i++)
				this.items[i] = ComparedItemInfo.Empty;
		}

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.Struct)]
		private ComparedItemInfo[] items;

		public IpcCommandType CommandType { get; private set; }

		public PipeIdentifier Listener { get; private set; }

		public bool ShouldWait { get; private set; }

		public string SourceControl { get; set; }

		public IpcResult Result { get; private set; }

		public ComparisonLayout Layout { get; set; }

		/// <summary>
		/// Returns the array itself, not a copy, so callers fill items in place; on a
		/// default(IpcCommand) it is null.
		/// </summary>
		public ComparedItemInfo[] Items
		{
			get { return this.items; }
		}

		public bool NoActivate { get; private set; }

		public void Deserialize(Stream stream)
		{
			// Neither reader nor writer is disposed, since disposing them would close the caller's
			// stream.
			BinaryReader reader = new BinaryReader(stream);
			CommandType = (IpcCommandType)reader.ReadInt32();
			ShouldWait = reader.ReadBoolean();
			SourceControl = reader.ReadString();
			Result = (IpcResult)reader.ReadInt32();
			// Only the pipe name travels, so the listener is rebuilt from that name plus the fixed
			// prefix.
			Listener = PipeIdentifier.Parse("CodeCompare", reader.ReadString());
			Layout = (ComparisonLayout)reader.ReadByte();
			NoActivate = reader.ReadBoolean();

			// Reads exactly four items whatever the sender held, so Serialize must write four;
			// Items.Length is four for any command built by the constructors.
			this.items = new ComparedItemInfo[4];
			for (int i = 0; i < 4; i++)
			{
				ComparedItemType itemType = (ComparedItemType)reader.ReadInt32();
				string itemFileName = reader.ReadString();
				items[i] = new ComparedItemInfo(itemType, itemFileName);
				items[i].Title = reader.ReadString();
				items[i].LangExt = reader.ReadString();
				items[i].IsTempFile = reader.ReadBoolean();
				items[i].OriginalFilePath = reader.ReadString();
				items[i].RepositoryFilePath = reader.ReadString();
				items[i].Revision = reader.ReadString();
				items[i].InitialLine = reader.ReadInt32();

				// Conflict blocks are length-prefixed: a count, then that many ConflictBlock
				// records, for example 2 followed by two blocks.
				int conflicBlocksCount = reader.ReadInt32();
				for (int k = 0; k < conflicBlocksCount; k++)
					items[i].ConflictBlocks.Add(ConflictBlock.Read(reader));
			}
		}

		public void Serialize(Stream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write((int)CommandType);
			writer.Write(ShouldWait);
			writer.Write(SourceControl ?? string.Empty);
			writer.Write((int)Result);
			// A null listener is sent as an empty name.
			writer.Write(Listener != null ? Listener.PipeName : string.Empty);
			// Narrowed to one byte to match ReadByte in Deserialize.
			writer.Write((byte)Layout);
			writer.Write(NoActivate);
			for (int i = 0; i < Items.Length; i++)
			{
				ComparedItemInfo item = this.items[i];

				writer.Write((int)item.Type);
				writer.Write(item.FileName ?? string.Empty);
				writer.Write(item.Title ?? string.Empty);
				writer.Write(item.LangExt ?? string.Empty);
				writer.Write(item.IsTempFile);
				writer.Write(item.OriginalFilePath ?? string.Empty);
				writer.Write(item.RepositoryFilePath ?? string.Empty);
				writer.Write(item.Revision ?? string.Empty);
				writer.Write(item.InitialLine);

				writer.Write(item.ConflictBlocks.Count);
				foreach (ConflictBlock conflictBlock in item.ConflictBlocks)
					conflictBlock.Write(writer);
			}
		}
	}
	#endregion
}
