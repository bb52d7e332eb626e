/*
 * Turns the compare command line into one comparison request for a running handler and sends it
 * over IPC. ParseArgument fills three slots (left, right, bottom) from named options and from bare
 * paths, in that order. ValidateParameters then decides between file and folder comparison, and
 * IsNeedToProcessComparison may ask the user before large or identical files are loaded. Perform
 * checks the handler, optionally starts a listener, and sends either a folder or a file command;
 * it returns 0 on success and 2 on any failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.CodeCompare.Ipc;
using Devart.Common;
using Devart.Common.Ipc;
using Devart.Shell.Compare;

namespace CodeCompareCmd
{
	public class CompareExecutor : Executor
	{
		#region Public Constructors

		public CompareExecutor()
		{
		}

		#endregion Public Constructors

		#region Protected Properties

		protected override string Help
		{
			get { return LangResx.CompareExecutorHelp; }
		}

		#endregion Protected Properties

		#region Protected Methods

		/// <summary>
		/// Base options are tried first, so a name the base class knows never reaches this switch.
		/// Options carrying a value fill the left (code), right (file) or bottom (bottomFile) slot,
		/// and an unrecognised option name returns Unknown.
		/// </summary>
		protected override ArgumentType ParseArgument(string parameter, string value)
		{
			ArgumentType result = base.ParseArgument(parameter, value);
			if (result != ArgumentType.Unknown)
				return result;

			if (!String.IsNullOrEmpty(parameter))
			{
				switch (parameter)
				{
					case _leftTitle:
					case _leftTitleFull:
						this.code.Title = value;
						return ArgumentType.CommandWithParameter;

					case _rightTitle:
					case _rightTitleFull:
						this.file.Title = value;
						return ArgumentType.CommandWithParameter;

					case _bottomTitle:
					case _bottomTitleFull:
						this.bottomFile.Title = value;
						return ArgumentType.CommandWithParameter;

					case _leftRevision:
					case _leftRevisionFull:
						this.code.Revision = value;
						return ArgumentType.CommandWithParameter;

					case _rightRevision:
					case _rightRevisionFull:
						this.file.Revision = value;
						return ArgumentType.CommandWithParameter;

					case _bottomRevision:
					case _bottomRevisionFull:
						this.bottomFile.Revision = value;
						return ArgumentType.CommandWithParameter;
					case _leftRepoPath:
					case _leftRepoPathFull:
						this.code.RepositoryFilePath = value;
						return ArgumentType.CommandWithParameter;
					case _rightRepoPath:
					case _rightRepoPathFull:
						this.file.RepositoryFilePath = value;
						return ArgumentType.CommandWithParameter;
					case _bottomRepoPath:
					case _bottomRepoPathFull:
						this.bottomFile.RepositoryFilePath = value;
						return ArgumentType.CommandWithParameter;
					case _threeWay:
					case _threeWayFull:
						forceThreeWay = true;
						return ArgumentType.CommandWithoutParameter;
					case _useFileSystemWatcher:
						useFileSystemWatcher = true;
						return ArgumentType.CommandWithoutParameter;
					case _gotoLine:
						// The value must be "side:line" with side 1, 2 or 3. For example "2:15"
						// sets the right item's InitialLine to 15. Input such as "15", "2:x" or
						// "4:10" changes nothing but is still consumed as the option's parameter.
						var goToLineInfo = value.Split(':');
						if (goToLineInfo.Length != 2) return ArgumentType.CommandWithParameter;

						int side;
						int line;
						if (int.TryParse(goToLineInfo[0], out side) && int.TryParse(goToLineInfo[1], out line))
						{
							if (side == 1)
							{
								code.InitialLine = line;
							}
							else if (side == 2)
							{
								file.InitialLine = line;
							}
							else if (side == 3)
							{
								bottomFile.InitialLine = line;
							}
						}
						return ArgumentType.CommandWithParameter;
				}
				return ArgumentType.Unknown;
			}

			// A bare argument fills the first slot that is still Empty: "a.txt b.txt" gives left =
			// a.txt and right = b.txt. A fourth path is ignored but still reported as
			// OnlyParameter.
			string fileName = String.IsNullOrEmpty(value) ? String.Empty : Path.GetFullPath(value);

			if (code == ComparedItemInfo.Empty)
			{
				code.FileName = fileName;
				code.Type = ComparedItemType.File;
			}
			else if (file == ComparedItemInfo.Empty)
			{
				file.FileName = fileName;
				file.Type = ComparedItemType.File;
			}
			else if (bottomFile == ComparedItemInfo.Empty)
			{
				bottomFile.FileName = fileName;
				bottomFile.Type = ComparedItemType.File;
			}

			return ArgumentType.OnlyParameter;
		}

		/// <summary>
		/// With no item given there is nothing to check. Otherwise every named item must be of the
		/// same kind, all folders or all files; a folder plus a file shows an error and fails. The
		/// kind of the first named item sets isFolderComparison, and it stays false when no item
		/// has a name.
		/// </summary>
		protected override bool ValidateParameters()
		{
			if (code == ComparedItemInfo.Empty && file == ComparedItemInfo.Empty && bottomFile == ComparedItemInfo.Empty)
				return true;

			bool codeIsFolder = Directory.Exists(code.FileName);
			bool fileIsFolder = Directory.Exists(file.FileName);
			bool bottomFileIsFolder = Directory.Exists(bottomFile.FileName);

			List<bool> list = new List<bool>();
			if (code != ComparedItemInfo.Empty && !String.IsNullOrEmpty(code.FileName))
				list.Add(codeIsFolder);
			if (file != ComparedItemInfo.Empty && !String.IsNullOrEmpty(file.FileName))
				list.Add(fileIsFolder);
			if (bottomFile != ComparedItemInfo.Empty && !String.IsNullOrEmpty(bottomFile.FileName))
				list.Add(bottomFileIsFolder);
			for (int i = 1; i < list.Count; i++)
				if (list[i] != list[i - 1])
				{
					ProcessHelper.ShowError(LangResx.FoldersAndFilesMustNotBeMixed);
					return false;
				}
			isFolderComparison = list.Count > 0 ? list[0] : false;

			return true;
		}

		/// <summary>
		/// The check runs only while the "ask above 10 MB" registry setting is on and the
		/// comparison is not of folders; otherwise processing always goes ahead.
		/// </summary>
		protected override bool IsNeedToProcessComparison()
		{
			if (CompareRegistry.AskConfirmationWhenComparingMoreThan10MB() && !isFolderComparison)
			{
				// The same path given for left and right clears the right slot. FilesAreSame then
				// sees one item fewer, so a plain "a a" call is not reported as identical files.
				if (this.code.FileName == this.file.FileName)
					this.file = ComparedItemInfo.Empty;

				//same files
				ComparedItemInfo[] items = new[] { this.code, this.file, this.bottomFile };
				bool sameFiles = FilesAreSame(items);
				// Only items that exist on disk are listed in the dialog or have their sizes
				// checked.
				items = items.Where(a => a != ComparedItemInfo.Empty && File.Exists(a.FileName)).ToArray();

				if (sameFiles || items.Any(a => new FileInfo(a.FileName).Length > OverLimitConstraint))
				{
					var sb = new System.Text.StringBuilder();
					if (!sameFiles)
						sb.AppendLine(LangResx.TheFilesAreOver10MBChooseYesToLoadThemAnywayWarningThisMayTakeSomeTime);
					else
						sb.AppendLine(LangResx.FilesAreTheSame);

					sb.AppendLine();

					foreach (var item in items)
					{
						sb.AppendLine(item.FileName);
						if (!sameFiles)
						{
							var fi = new FileInfo(item.FileName);
							// The size is shown in megabytes with two decimals: 15728640 bytes /
							// (1024 × 1024) gives "15.00".
							sb.AppendFormat(LangResx.FileSizeXLastModifiedY, (fi.Length / (1024D * 1024D)).ToString("0.00"), fi.LastWriteTime);
							sb.AppendLine();
							sb.AppendLine();
						}
					}

					sb.AppendLine();
					sb.AppendLine(LangResx.ContinueComparison);

					//show dialog
					DialogResult result = CustomMessageBox.Show(sb.ToString(), string.Format(LangResx.X, (sameFiles ? LangResx.FilesAreTheSameTitle : LangResx.AlarmHugeFiles)),
						CustomMessageBoxButtons.YesNoDonotaskagainCancel,
						LangResx.NoTitle,
						null,
						LangResx.YesTitle,
						sameFiles ? _doNotAskAgainYesKey : null,
						(CustomMessageBoxButtons.Yes | CustomMessageBoxButtons.Cancel),
						 sameFiles ? MessageBoxIcon.Information : MessageBoxIcon.Warning);

					// Yes proceeds and Cancel aborts. Every other result reaches the final return
					// true, and OK also switches the confirmation setting off for later runs.
					if (result == DialogResult.Yes)
						return true;

					if (result == DialogResult.Cancel)
						return false;
					if (result == DialogResult.OK)
						CompareRegistry.SetAskConfirmationWhenComparingMoreThan10MB(false);
				}
			}

			return true;
		}

		protected override ComparedItemInfo[] GetAllComparedItems()
		{
			return new[] { code, file, bottomFile };
		}

		protected sealed override string[] GetPotentialVSProjectItems()
		{
			return new[] { code.FileName, file.FileName, bottomFile.FileName };
		}

		/// <summary>
		/// Returns 2 when no handler is found, when it is not ready, or when the send does not come
		/// back Processed; a timeout and NotSupported each show their own message first.
		/// </summary>
		protected override int Perform()
		{
			//check for handler
			if (!HandlerSearcher.IsHandlerFound)
				return 2;

			PipeIdentifier parentHandler = null;
			if (NeedToCreateListener)
			{
				parentHandler = InitializeListener();
			}

			// This readiness answer is passed to Compare_Files as its needCheckFileSupport
			// argument.
			var needNoCheckFileSupport = HandlerSearcher.IsHanlderReady(false);
			if (!HandlerSearcher.IsHanlderReady(true))
				return 2;

			IpcResult commandResult;
			if (isFolderComparison)
				commandResult = Compare_Folders(parentHandler);
			else
				commandResult = Compare_Files(parentHandler, needNoCheckFileSupport);

			if (commandResult == IpcResult.Timeout)
			{
				ProcessHelper.ShowTimeoutError(parentHandler != null ? parentHandler.ListenerType : default(ListenerType), BlockedCaller);
				return 2;
			}

			if (commandResult != IpcResult.Processed)
			{
				if (commandResult == IpcResult.NotSupported)
					ProcessHelper.ShowIpcError();
				return 2;
			}

			// With a listener, Application.Run starts a message loop that blocks here, so 0 is
			// returned only after that loop ends.
			if (parentHandler != null)
				Application.Run();
			return 0; // S_OK
		}

		/// <summary>
		/// Virtual so that a derived executor can change how the file command is delivered. The
		/// base version sends it to the found handler with the same arguments as the folder send.
		/// </summary>
		protected virtual IpcResult SendFileComparisonCommand(IpcCommand command)
		{
			return IPCService.Instance.Send(HandlerSearcher.FoundHandler, command, 20000, true);
		}

		protected virtual IpcResult SendFolderComparisonCommand(IpcCommand command)
		{
			return IPCService.Instance.Send(HandlerSearcher.FoundHandler, command, 20000, true);
		}

		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// A folder comparison sends only the left and right items; the bottom slot is not
		/// included.
		/// </summary>
		private IpcResult Compare_Folders(PipeIdentifier parentHandler)
		{
			var command = new IpcCommand(IpcCommandType.FolderCompare, parentHandler, BlockedCaller);
			command.SourceControl = SourceControl;
			command.Items[0] = code;
			command.Items[1] = file;
			return SendFolderComparisonCommand(command);
		}

		/// <summary>
		/// The copy flags come from the handler's file-support bits, one per slot. When no check is
		/// made, default(IpcResult) sets none of them, so no item is marked for copying.
		/// </summary>
		private IpcResult Compare_Files(PipeIdentifier parentHandler, bool needCheckFileSupport)
		{
			var fileSupportResult = needCheckFileSupport ? ProcessHelper.CheckFileSupport(this.HandlerSearcher.FoundHandler) : default(IpcResult);
			var validatedCode = ValidateComparedItem(this.code, SourceControl, (fileSupportResult & IpcResult.File1ShouldBeCopied) != 0);
			var validatedFile = ValidateComparedItem(this.file, SourceControl, (fileSupportResult & IpcResult.File2ShouldBeCopied) != 0);
			var validatedBottomFile = ValidateComparedItem(this.bottomFile, SourceControl, (fileSupportResult & IpcResult.File3ShouldBeCopied) != 0);
			// An empty left or right slot is still sent typed as File; the bottom slot stays as
			// validated.
			if (validatedCode == ComparedItemInfo.Empty)
				validatedCode.Type = ComparedItemType.File;
			if (validatedFile == ComparedItemInfo.Empty)
				validatedFile.Type = ComparedItemType.File;

			var command = new IpcCommand(IpcCommandType.FileCompare, parentHandler, BlockedCaller);
			command.SourceControl = SourceControl;
			command.Items[0] = validatedCode;
			command.Items[1] = validatedFile;
			command.Items[2] = validatedBottomFile;

			// A three-way layout is used when -TW was given or a bottom item is present; otherwise
			// the command keeps its default layout.
			if (forceThreeWay || validatedBottomFile != ComparedItemInfo.Empty)
				command.Layout = ComparisonLayout.ThreeWay;
			return SendFileComparisonCommand(command);
		}

		/// <summary>
		/// Empty slots are skipped and neighbours are compared in a chain, so left = a, right
		/// empty, bottom = c compares only a with c. Fewer than two named items gives false.
		/// </summary>
		private bool FilesAreSame(ComparedItemInfo[] items)
		{
			List<ComparedItemInfo> list = new List<ComparedItemInfo>();
			foreach (ComparedItemInfo item in items)
				if (item != ComparedItemInfo.Empty)
					list.Add(item);
			for (int i = 1; i < list.Count; i++)
				if (!FilesAreSame(list[i - 1].FileName, list[i].FileName))
					return false;
			return list.Count > 1;
		}

		/// <summary>
		/// Any failure to open or read either file, such as a missing path, makes the pair count as
		/// different.
		/// </summary>
		private bool FilesAreSame(string a, string b)
		{
			try
			{
				using (FileStream fs1 = new FileStream(a, FileMode.Open, FileAccess.Read))
				{
					using (FileStream fs2 = new FileStream(b, FileMode.Open, FileAccess.Read))
					{
						return StreamCompareHelper.Compare(fs1, fs2);
					}
				}
			} catch
			{
				// ignored
			}

			return false;
		}

		#endregion Private Methods

		#region Private Fields

		/// <summary>
		/// 10 × 1024 × 1024 bytes; a file strictly larger than this triggers the size confirmation.
		/// </summary>
		private const long OverLimitConstraint = 10485760L;

		private bool forceThreeWay;
		private bool useFileSystemWatcher;
		private bool isFolderComparison;
		private readonly string _doNotAskAgainYesKey = @"YesToAll";
		// Option names (compared upper-cased): the short one is the initials, the Full one the whole name.
		private const string _leftTitle = "-LT", _leftTitleFull = "-LEFTTITLE", _rightTitle = "-RT", _rightTitleFull = "-RIGHTTITLE";
		private const string _bottomTitle = "-BT", _bottomTitleFull = "-BOTTOMTITLE", _leftRevision = "-LR", _leftRevisionFull = "-LEFTREVISION";
		private const string _rightRevision = "-RR", _rightRevisionFull = "-RIGHTREVISION", _bottomRevision = "-BR", _bottomRevisionFull = "-BOTTOMREVISION";
		private const string _leftRepoPath = "-LRP", _leftRepoPathFull = "-LEFTREPOPATH", _rightRepoPath = "-RRP", _rightRepoPathFull = "-RIGHTREPOPATH";
		private const string _bottomRepoPath = "-BRP", _bottomRepoPathFull = "-BOTTOMREPOPATH", _threeWay = "-TW", _threeWayFull = "-THREEWAY";
		private const string _useFileSystemWatcher = "-USEFILESYSTEMWATCHER", _gotoLine = "-GOTOLINE";
		private ComparedItemInfo code = ComparedItemInfo.Empty;
		private ComparedItemInfo file = ComparedItemInfo.Empty;
		private ComparedItemInfo bottomFile = ComparedItemInfo.Empty;

		#endregion Private Fields
	}
}
