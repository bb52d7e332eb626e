/*
 * Runs one command-line comparison request: it parses switches, validates them, collects the
 * compared items and hands the real work to Perform in a subclass, mapping outcomes to process
 * exit codes. The private Execute sets the order: parseArguments and ValidateParameters, then
 * GetAllComparedItems, a possible switch to the standalone environment, creation of the
 * HandlerSearcher when Prompt is set, and finally Perform. When the caller waits,
 * InitializeListener subscribes to IPC commands and polls the found handler every second; a
 * FinishWait command or a dead handler leads to Terminate, which ends the message loop.
 * ValidateComparedItem derives each item's language extension from source-control file naming and
 * may copy the file into a per-run temporary directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Devart.Common;
using Devart.CodeCompare.Ipc;
using Devart.Common.Ipc;
using ComparedItemInfo = Devart.Shell.Compare.ComparedItemInfo;
using SafeInvoker = Devart.Shell.Compare.SafeInvoker;

namespace CodeCompareCmd
{
    public abstract class Executor
    {
        /// <summary>
        /// Execute itself returns 0, 1, 2 or 5 literally; any other code reaches the caller only
        /// through exitCode, set when a FinishWait command arrives.
        /// </summary>
        protected const int ExitCodeNormal = 0;
        protected const int ExitCodeInvalidArgs = 1;
        protected const int ExitCodeError = 2;
        protected const int ExitCodeUpdate = 5;
        protected const int ExitCodeConflict = 10;

        /// <summary>
        /// Upper-cased value of -MF or -MERGEFILE; fillItemExtension compares it against fixed
        /// upper-case names.
        /// </summary>
        private string sourceControl;
        private bool blockedCaller;
        /// <summary>
        /// Set by -ENV and replaced with Standalone in Execute when the comparison is empty or the
        /// registry forces standalone and no explicit environment was given.
        /// </summary>
        private EnvironmentType environmentType;
        /// <summary>
        /// Written by onIpcCommand and returned by Execute only when Perform itself returned 0.
        /// </summary>
        private int exitCode;
        private CompareProcessHelper processHelper;
        private bool prompt = true;

        protected abstract string Help { get; }

        protected IHandlerSearcher HandlerSearcher { get; private set; }

        protected abstract int Perform();

        /// <summary>
        /// Created lazily on first use, and it captures the inverse of Prompt at that moment, so
        /// changing Prompt afterwards does not reach an existing helper.
        /// </summary>
        protected CompareProcessHelper ProcessHelper
        {
            get
            {
                if (this.processHelper == null)
                    this.processHelper = new CompareProcessHelper(
                      this.GetPotentialVSProjectItems(), 
                      !this.Prompt);
                return this.processHelper;
            }
        }

        protected virtual bool NeedToCreateListener => true;

        protected abstract bool ValidateParameters();

        protected abstract string[] GetPotentialVSProjectItems();

        protected string SourceControl => this.sourceControl;

        protected abstract ComparedItemInfo[] GetAllComparedItems();

        protected bool BlockedCaller => this.blockedCaller;

        protected bool Prompt
        {
            get => this.prompt;
            set => this.prompt = value;
        }

        /// <summary>
        /// Cached path of the per-run temporary directory; an empty string means the system temp
        /// path was missing and files go next to their sources.
        /// </summary>
        protected string _temporaryCompareDirectory;

        private static readonly string[] IgnorableExtensions = 
        {
      ".orig",
      ".mine",
      ".new",
      ".old",
      ".rej"
        };

        private static readonly string[] RevisionSuffixes = 
        {
      "@base",
      "@local",
      "@remote"
        };

        private static readonly string[] IisTempFileExtensions = 
        {
      ".remote",
      ".local",
      ".base"
        };

        /// <summary>
        /// Builds a unique folder under the temp path from a fixed prefix and a dash-free GUID,
        /// starting with its first 6 hex characters and adding one more each time the candidate
        /// already exists. With the 20-character prefix "codecompare_shellex" plus a separator,
        /// length starts at 26, so the first try is the prefix followed by six hex digits. The
        /// result is created once and reused for later calls.
        /// </summary>
        private string GetTemporaryDirectory()
        {
            if (this._temporaryCompareDirectory == null)
            {
                string tempPath = Path.GetTempPath();
                if (Directory.Exists(tempPath))
                {
                    string str1 = "codecompare_shellex";
                    string str2 = str1 + (object)Path.DirectorySeparatorChar;
                    int startIndex = str2.Length;
                    string str3 = str2 + Guid.NewGuid().ToString().Replace("-", string.Empty);
                    int length = startIndex + 6;
                    string str4;
                    do
                    {
                        str4 = Path.Combine(tempPath, str3.Substring(0, length));
                        ++length;
                    }
                    while (Directory.Exists(str4));
                    Directory.CreateDirectory(str4);
                    this._temporaryCompareDirectory = str4;
                }
                else
                    this._temporaryCompareDirectory = string.Empty;
            }
            return this._temporaryCompareDirectory;
        }

        /// <summary>
        /// Treats every entry as a plain value, never as a switch, so the paths reach ParseArgument
        /// with an empty parameter.
        /// </summary>
        public int Execute(List<string> paths)
        {
            return this.Execute(paths.ConvertAll<CommandLineArgument>(
              (Converter<string, CommandLineArgument>)(a => new CommandLineArgument(a, false))));
        }

        public int Execute(string args)
        {
            return this.Execute(CommandLineParser.Parse(args));
        }

        /// <summary>
        /// Normalizes the extension so "cs" becomes ".cs" and null becomes empty, then avoids
        /// existing files by numbering: for "a.cs" it tries a.cs, then a2.cs, a3.cs and so on.
        /// </summary>
        public string GetTemporaryFilePath(string oldFileName, string extension)
        {
            string path = this.GetTemporaryDirectory();
            if (string.IsNullOrEmpty(path))
                path = Path.GetDirectoryName(oldFileName);
            if (extension == null)
                extension = string.Empty;
            else if (extension.Length > 0 && extension[0] != '.')
                extension = '.'.ToString() + extension;
            string str1 = Path.GetFileNameWithoutExtension(oldFileName);
            string fileName = Path.Combine(path, str1 + extension);
            int num = 1;
            while (File.Exists(fileName))
            {
                ++num;
                fileName = Path.Combine(path, str1 + num.ToString() + extension);
            }
            return fileName;
        }

        /// <summary>
        /// Receives the upper-cased switch name, or an empty string for a bare value; returning
        /// Help makes parseArguments stop with false, and Unknown does not fail parsing.
        /// </summary>
        protected virtual Executor.ArgumentType ParseArgument(
          string parameter,
          string value)
        {
            switch (parameter)
            {
                case "-MF":
                case "-MERGEFILE":
                    this.sourceControl = value.ToUpperInvariant();
                    return Executor.ArgumentType.CommandWithParameter;
                case "-WAIT":
                    this.blockedCaller = true;
                    return Executor.ArgumentType.CommandWithoutParameter;
                case "-ENV":
                    this.environmentType = this.parseEnvironment(value);
                    return Executor.ArgumentType.CommandWithParameter;
                case "-H":
                case "-?":
                    this.ShowHelp();
                    return Executor.ArgumentType.Help;
                default:
                    return Executor.ArgumentType.Unknown;
            }
        }

        protected virtual bool IsNeedToProcessComparison() => true;

        /// <summary>
        /// Empty items are returned untouched, and items whose file is missing keep their original
        /// IsTempFile. Copying also happens when the derived extension is one of the
        /// IisTempFileExtensions, even if copyToTempDirectory is false.
        /// </summary>
        protected ComparedItemInfo ValidateComparedItem(
          ComparedItemInfo itemInfo,
          string sourceControl,
          bool copyToTempDirectory)
        {
            if (itemInfo == ComparedItemInfo.Empty)
                return itemInfo;
            this.fillItemExtension(ref itemInfo, sourceControl);
            if (string.IsNullOrEmpty(itemInfo.FileName) || !File.Exists(itemInfo.FileName))
                return itemInfo;
            if (copyToTempDirectory || Array.IndexOf<string>(Executor.IisTempFileExtensions, itemInfo.LangExt) >= 0)
                this.moveItemToTempFile(ref itemInfo);
            // Recomputed from the final path, so it reflects whether the file ended up inside a
            // temp directory.
            itemInfo.IsTempFile = PathHelper.IsInTempDirectory(itemInfo.FileName);
            return itemInfo;
        }

        protected void ShowHelp() => this.ProcessHelper.ShowMessage(this.Help);

        protected void ShowErrorWithHelp(string message)
        {
            this.ProcessHelper.ShowError(message + Environment.NewLine + this.Help);
        }

        /// <summary>
        /// Requires HandlerSearcher, which Execute assigns only when Prompt is true. The timer is a
        /// Windows Forms timer, so its ticks run only while a message loop is pumping on this
        /// thread.
        /// </summary>
        protected PipeIdentifier InitializeListener()
        {
            if (this.HandlerSearcher == null)
                throw new InvalidOperationException("HandlerSearcher not initialized.");
            PipeIdentifier pipeIdentifier = IPCService.Instance.InitializeListener(ListenerType.Client);
            IPCService.Instance.IpcCommandReceived += new IpcCommandEventHandler<IpcCommand, IpcResult>(this.onIpcCommand);
            Timer timer1 = new Timer();
            timer1.Interval = 1000;
            Timer timer2 = timer1;
            timer2.Tick += new EventHandler(this.OnTimerTick);
            timer2.Start();
            return pipeIdentifier;
        }

        protected virtual int OnFinishWait(string fileName) => 0;

        protected virtual IHandlerSearcher GetHandlerSearcher(bool isEmptyComparison) => (IHandlerSearcher)new HandlerSearcher(
          this.ProcessHelper, 
          this.environmentType, 
          this.BlockedCaller, 
          isEmptyComparison);

        protected virtual void Terminate()
        {
            IPCService.Instance.FinalizeListener();
            IPCService.Instance.IpcCommandReceived -= 
              new IpcCommandEventHandler<IpcCommand, IpcResult>(this.onIpcCommand);
            Application.Exit();
        }

        private void fillItemExtension(ref ComparedItemInfo itemInfo, string sourceControl)
        {
            string str1 = string.Empty;
            // For "TFS" the extension comes from the title up to its first comma, lower-cased: a
            // title "a.cs,x" gives ".cs".
            if (sourceControl == "TFS" && !string.IsNullOrEmpty(itemInfo.Title))
            {
                int index = itemInfo.Title.IndexOf(',');
                str1 = Path.GetExtension(index < 0 ? itemInfo.Title : itemInfo.Title.Remove(index)).ToLowerInvariant();
            }
            else if (sourceControl == "VSS")
            {
                string fileName = itemInfo.FileName;
                // Repeatedly strips trailing extensions listed in IgnorableExtensions or of the
                // form ".r" followed only by digits: "f.cs.orig" and "f.cs.r12" both end as ".cs",
                // while ".rb" is kept because 'b' is not a digit. The comparison is
                // case-insensitive, but the final extension keeps its original case.
                while (true)
                {
                    string extension = Path.GetExtension(fileName).ToLowerInvariant();
                    if (!string.IsNullOrEmpty(extension))
                    {
                        int num = Array.IndexOf<string>(Executor.IgnorableExtensions, extension) >= 0 ? 1 : 0;
                        if (num == 0 && extension[1] == 'r' && extension.Length > 2)
                        {
                            num = 1;
                            for (int index = 2; index < extension.Length; ++index)
                            {
                                if (!char.IsDigit(extension[index]))
                                {
                                    num = 0;
                                    break;
                                }
                            }
                        }
                        if (num != 0)
                            fileName = fileName.Substring(0, fileName.Length - extension.Length);
                        else
                            break;
                    }
                    else
                        break;
                }
                str1 = Path.GetExtension(fileName);
            }
            else if (sourceControl == "TEE" || sourceControl == "TF")
            {
                string path = itemInfo.FileName;
                // Cuts the path at the last occurrence of the first revision suffix found, checked
                // in array order: "x.cs@base" gives ".cs". Any other sourceControl value leaves
                // LangExt empty.
                foreach (string oldValue in Executor.RevisionSuffixes)
                {
                    int num = path.LastIndexOf(oldValue);
                    if (num != -1)
                    {
                        path = path.Substring(0, num);
                        break;
                    }
                }
                str1 = Path.GetExtension(path);
            }
            itemInfo.LangExt = str1;
        }

        /// <summary>
        /// Copies the file (overwriting is allowed, though the name was chosen to be free), records
        /// where it came from, and defaults the title to the original file name so the display does
        /// not show the temp name.
        /// </summary>
        private void moveItemToTempFile(ref ComparedItemInfo itemInfo)
        {
            string oldFileName = itemInfo.FileName;
            if (string.IsNullOrEmpty(oldFileName) || !File.Exists(oldFileName))
                return;
            string extension = itemInfo.LangExt;
            if (string.IsNullOrEmpty(extension))
                extension = Path.GetExtension(oldFileName);
            string temporaryFilePath = this.GetTemporaryFilePath(oldFileName, extension);
            File.Copy(oldFileName, temporaryFilePath, true);
            itemInfo.OriginalFilePath = oldFileName;
            if (string.IsNullOrEmpty(itemInfo.Title))
                itemInfo.Title = Path.GetFileName(oldFileName);
            itemInfo.FileName = temporaryFilePath;
            itemInfo.IsTempFile = true;
        }

        /// <summary>
        /// Returns 1 when parsing or validation fails, 5 when the found handler is updating, 2
        /// after any exception, and otherwise Perform's result, replaced by exitCode when that
        /// result is 0.
        /// </summary>
        private int Execute(List<CommandLineArgument> args)
        {
            SafeInvoker.SetCurrentThreadAsMain();
            int num = 0;
            this.exitCode = 0;
            try
            {
                if (this.parseArguments(args) && this.ValidateParameters())
                {
                    if (!this.IsNeedToProcessComparison())
                        return 0;
                    ComparedItemInfo[] comparedItems = this.GetAllComparedItems();
                    // True when every item is Empty, including the case of no items at all; it
                    // also tells the HandlerSearcher that the comparison is empty.
                    bool flag = true;
                    foreach (ComparedItemInfo comparedItemInfo in comparedItems)
                    {
                        if (comparedItemInfo != ComparedItemInfo.Empty)
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag || CompareRegistry.GetEnvironmentChoiceBehavior() == EnvironmentChoiceBehavior.AlwaysUseStandalone)
                    {
                        // Only an unset environment is overridden; an explicit -ENV value of AUTO
                        // or VS is kept.
                        if (this.environmentType == default(EnvironmentType) || this.environmentType == EnvironmentType.Default)
                            this.environmentType = EnvironmentType.Standalone;
                    }
                    if (this.Prompt)
                    {
                        this.HandlerSearcher = this.GetHandlerSearcher(flag);
                        if (this.HandlerSearcher.IsFoundHandlerUpdating)
                            num = 5;
                        else
                            num = this.Perform();
                    }
                    else
                        num = this.Perform();
                }
                else
                    num = 1;
            }
            catch (Exception ex)
            {
                this.ProcessHelper.ShowError(ex.Message);
                num = 2;
            }
            return num == 0 ? this.exitCode : num;
        }

        /// <summary>
        /// Unlike GetTemporaryFilePath, the first collision here gets the suffix 1: for "a" with
        /// ".cs" it tries a.cs, a1.cs, a2.cs.
        /// </summary>
        private string getNextFileName(string fileName, string extension)
        {
            string directoryName = Path.GetDirectoryName(fileName);
            string baseName = directoryName + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(fileName);
            string source = baseName + extension;
            int num = 1;
            while (File.Exists(source))
            {
                source = baseName + num.ToString() + extension;
                ++num;
            }
            return source;
        }

        /// <summary>
        /// A switch consumes the next argument as its value when that argument is not itself a
        /// switch; a bare value is passed with an empty parameter. Exceptions while parsing are
        /// shown together with the help text, and false is returned.
        /// </summary>
        private bool parseArguments(List<CommandLineArgument> args)
        {
            try
            {
                for (int index = 0; index < args.Count; ++index)
                {
                    string parameter = string.Empty;
                    string valueSection = string.Empty;
                    CommandLineArgument commandLineArgument = args[index];
                    if (commandLineArgument.IsCommand)
                    {
                        commandLineArgument = args[index];
                        parameter = commandLineArgument.ArgumentName.ToUpperInvariant();
                        if (index + 1 < args.Count)
                        {
                            commandLineArgument = args[index + 1];
                            if (!commandLineArgument.IsCommand)
                            {
                                commandLineArgument = args[index + 1];
                                valueSection = commandLineArgument.ArgumentName;
                                ++index;
                            }
                        }
                    }
                    else
                    {
                        commandLineArgument = args[index];
                        valueSection = commandLineArgument.ArgumentName;
                    }
                    Executor.ArgumentType argumentType = this.ParseArgument(parameter, valueSection);
                    if (argumentType == Executor.ArgumentType.Help)
                        return false;
                    // A flag that takes no value has still consumed the following argument, so
                    // that value is parsed again on its own and stops parsing if it is classified
                    // as help.
                    if (argumentType == Executor.ArgumentType.CommandWithoutParameter && !string.IsNullOrEmpty(valueSection) && this.ParseArgument(string.Empty, valueSection) == Executor.ArgumentType.Help)
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                this.ShowErrorWithHelp("Could not parse command line arguments: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// AUTO falls back to VisualStudio and STANDALONE falls back to Auto when the registry
        /// disallows them; unrecognized names give Default.
        /// </summary>
        private EnvironmentType parseEnvironment(string environmentName)
        {
            switch (environmentName.ToUpperInvariant())
            {
                case "AUTO":
                    return CompareRegistry.GetAllowAutoMode() ? EnvironmentType.Auto : EnvironmentType.VisualStudio;
                case "STANDALONE":
                    return CompareRegistry.GetAllowStandaloneExistingWindow() ? EnvironmentType.Standalone : EnvironmentType.Auto;
                case "VS":
                    return EnvironmentType.VisualStudio;
                default:
                    return EnvironmentType.Default;
            }
        }

        /// <summary>
        /// Polled every second after InitializeListener; when the found handler's pipe no longer
        /// answers, the run ends instead of waiting forever.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (IPCService.Instance.PipeClient.IsAlive(this.HandlerSearcher.FoundHandler))
                return;
            this.Terminate();
        }

        private void onIpcCommand(object sender, IpcCommandEventArgs<IpcCommand, IpcResult> a)
        {
            if (a.Command.CommandType == IpcCommandType.FinishWait)
            {
                a.Result = IpcResult.Processed;
                try
                {
                    // The file name comes from the first item, so a FinishWait command is expected
                    // to carry at least one item. Terminate runs in finally so the process exits
                    // even if OnFinishWait throws.
                    if (a.Command.Result != IpcResult.Failed)
                        this.exitCode = this.OnFinishWait(a.Command.Items[0].FileName);
                    else
                        this.exitCode = 2;
                }
                finally
                {
                    this.Terminate();
                }
            }
            else
                a.Result = IpcResult.Failed;
        }

        protected enum ArgumentType
        {
            Unknown,
            CommandWithoutParameter,
            CommandWithParameter,
            OnlyParameter,
            Help,
        }
    }
}
