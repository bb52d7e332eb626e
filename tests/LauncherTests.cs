/*
 * Tests the command-line launcher that hands a comparison to a running app over named-pipe IPC.
 * One test starts a real pipe server, runs the built launcher under mono with -WAIT, answers it
 * with FinishWait and then checks the command it received and its exit code. The other tests run a
 * CompareExecutor subclass on the test thread, with a stub handler searcher and optionally without
 * the real Perform, so the parsed items and exit codes can be read directly. Each test instance
 * gets its own temporary folder holding two small text files, made in the constructor and removed
 * in Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using CodeCompareCmd;
using Devart.CodeCompare.Ipc;
using Devart.Common.Ipc;
using Devart.Shell.Compare;
using Xunit;

// One class: the launcher's IPC service is one per process, so these run one after another.
public class LauncherTests : IDisposable
{
    /// <summary>
    /// The GUID in the folder name keeps each test instance's files apart; Dispose deletes the
    /// folder recursively.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "ipc-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string left;
    private readonly string right;

    public LauncherTests()
    {
        Directory.CreateDirectory(this.dir);
        this.left = Path.Combine(this.dir, "left.txt");
        this.right = Path.Combine(this.dir, "right.txt");
        File.WriteAllText(this.left, "one\ntwo\n");
        File.WriteAllText(this.right, "one\n2\n");
    }

    public void Dispose()
    {
        Directory.Delete(this.dir, true);
    }

    [Fact]
    public void LauncherSendsTheFilesToTheAppListeningAndExitsWhenToldTheComparisonClosed()
    {
        // DirectAdapter handles commands on the pipe's own thread and records pings, which the
        // reply work item below waits on.
        var adapter = new DirectAdapter();
        var app = new PipeServer<IpcCommand, IpcResult>(adapter);
        IpcCommand received = default(IpcCommand);
        app.IpcCommandReceived += (sender, e) =>
        {
            // The command is kept for the asserts made after the launcher process exits; the
            // handler answers Processed at once.
            received = e.Command;
            e.Result = IpcResult.Processed;
            // As IpcHelper does when the comparison closes: tell the waiting launcher, once it is waiting
            // (its liveness pings come from its message loop).
            ThreadPool.QueueUserWorkItem(state =>
            {
                // Waits up to 10 seconds for the launcher's first ping, then sends FinishWait to
                // the listener named in the command; if no ping arrives, it still sends after the
                // timeout.
                adapter.Pinged.Wait(10000);
                IPCService.Instance.Send(received.Listener, new IpcCommand(IpcCommandType.FinishWait, (string)null), 5000);
            });
        };
        app.Start(ListenerType.Standalone);
        try
        {
            // The pipe opens on the server's thread.
            for (int i = 0; i < 100 && !IPCService.Instance.GetActiveListeners().Contains(app.PipeIdentifier); i++)
                Thread.Sleep(50);
            // The environment used last scores higher, so the launcher takes this listener even when an
            // app is running on the machine.
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Devart.CodeCompare.ProductPaths.RegistryKey + @"\Settings").Dispose();
            CompareRegistry.RecentUsedId = app.PipeIdentifier.Guid;
            // The launcher as a user runs it, in its own process.
            string launcher = Path.Combine(Path.GetDirectoryName(typeof(LauncherTests).Assembly.Location), "CodeCompareCmd.exe");
            // With -WAIT the launcher stays until it is told the comparison closed, which is why
            // the FinishWait reply above is needed; each path is quoted so spaces in the temp path
            // survive.
            var start = new ProcessStartInfo("mono", "\"" + launcher + "\" -WAIT \"" + this.left + "\" \"" + this.right + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            int exitCode;
            using (Process process = Process.Start(start))
            {
                // Both redirected streams are drained without being awaited, so a full output pipe
                // cannot stall the child before it exits.
                process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEndAsync();
                // After 60 seconds the launcher is killed, and -1 then stands for a run that never
                // finished, which fails the exit-code assert.
                if (!process.WaitForExit(60000))
                    process.Kill();
                exitCode = process.HasExited ? process.ExitCode : -1;
            }

            Assert.Equal(0, exitCode);
            // The command must ask to wait and carry a Client listener, since that listener is
            // where FinishWait was sent.
            Assert.Equal(IpcCommandType.FileCompare, received.CommandType);
            Assert.True(received.ShouldWait);
            Assert.Equal(ListenerType.Client, received.Listener.ListenerType);
            Assert.Equal(this.left, received.Items[0].FileName);
            Assert.Equal(this.right, received.Items[1].FileName);
            Assert.Equal(ComparedItemType.File, received.Items[1].Type);
            Assert.Equal(ComparisonLayout.Auto, received.Layout);
        }
        finally
        {
            // Stopped in finally so a failed assert does not leave the pipe server running for the
            // next test in this class.
            app.Stop();
        }
    }

    [Fact]
    public void CommandCrossesThePipeFieldByField()
    {
        // Round-trips one command through Serialize and Deserialize on a memory stream, with no
        // pipe involved.
        var listener = PipeIdentifier.Create(IpcCommand.PipePrefix, ListenerType.Client);
        var command = new IpcCommand(IpcCommandType.FileCompare, listener, true, true);
        command.SourceControl = "TFS";
        command.Layout = ComparisonLayout.ThreeWay;
        // Only slot 2 is filled, so the check on slot 0 shows that unfilled slots come back as
        // ComparedItemInfo.Empty.
        command.Items[2] = new ComparedItemInfo(ComparedItemType.File, "/w/base.cs") { Title = "Base", Revision = "r7", InitialLine = 12 };
        command.Items[2].ConflictBlocks.Add(new ConflictBlock(3, 10, 4, 99));

        var stream = new MemoryStream();
        command.Serialize(stream);
        stream.Position = 0;
        var copy = new IpcCommand();
        copy.Deserialize(stream);

        // Deserialize must read exactly the bytes Serialize wrote, no fewer and no more.
        Assert.Equal(stream.Length, stream.Position);
        Assert.Equal(IpcCommandType.FileCompare, copy.CommandType);
        Assert.True(copy.ShouldWait && copy.NoActivate);
        Assert.Equal("TFS", copy.SourceControl);
        Assert.Equal(listener, copy.Listener);
        Assert.Equal(listener.PipeName, copy.Listener.PipeName);
        Assert.Equal(ComparisonLayout.ThreeWay, copy.Layout);
        Assert.Equal(ComparedItemInfo.Empty, copy.Items[0]);
        Assert.Equal("/w/base.cs", copy.Items[2].FileName);
        Assert.Equal("Base", copy.Items[2].Title);
        Assert.Equal("r7", copy.Items[2].Revision);
        Assert.Equal(12, copy.Items[2].InitialLine);
        Assert.Equal(10, Assert.Single(copy.Items[2].ConflictBlocks).StartLine);
    }

    [Fact]
    public void OptionsFillTheirSidesAndPathsTakeTheFreeSlotsInOrder()
    {
        // SkipPerform makes the override return 0 once the items are collected, so no handler is
        // contacted.
        var executor = new TestExecutor { Searcher = new StubSearcher(true, null), SkipPerform = true };
        // Options mix cases and short and long forms; in -GOTOLINE 2:15 the side number 2 is the
        // right side, Items[1], as the line-15 assert below shows.
        int exitCode = RunLauncher(() => executor.Execute(
            "-lt Mine -RIGHTTITLE Theirs -GOTOLINE 2:15 -TW \"" + this.left + "\" -wait \"" + this.right + "\""));

        Assert.Equal(0, exitCode);
        Assert.Equal(this.left, executor.Items[0].FileName);
        Assert.Equal("Mine", executor.Items[0].Title);
        // -WAIT takes no value: the path after it is still the right side.
        Assert.Equal(this.right, executor.Items[1].FileName);
        Assert.Equal("Theirs", executor.Items[1].Title);
        Assert.Equal(15, executor.Items[1].InitialLine);
        // Only two paths were given, so the third slot stays empty.
        Assert.Equal(ComparedItemInfo.Empty, executor.Items[2]);
    }

    [Fact]
    public void EnvironmentOptionAsksForTheNamedEnvironment()
    {
        // -ENV VS names Visual Studio directly.
        Assert.Equal(EnvironmentType.VisualStudio, this.EnvironmentOf("-ENV VS"));
        // With auto mode stored off, AUTO asks for Visual Studio too.
        using (var settings = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Devart.CodeCompare.ProductPaths.RegistryKey + @"\Settings"))
        {
            // Written as the string "False", the form the option is read back in.
            settings.SetValue("LC_AllowAutoMode", false.ToString());
            try
            {
                Assert.Equal(EnvironmentType.VisualStudio, this.EnvironmentOf("-env auto"));
            }
            finally
            {
                // Deleted in finally so the stored value cannot affect other tests.
                settings.DeleteValue("LC_AllowAutoMode");
            }
        }
    }

    [Fact]
    public void HelpExitsWithOne()
    {
        // The plain CompareExecutor is used, with no stub searcher or items hook.
        Assert.Equal(1, RunLauncher(() => new CompareExecutor().Execute("-?")));
    }

    [Fact]
    public void FileAndFolderTogetherExitWithOne()
    {
        var executor = new TestExecutor { Searcher = new StubSearcher(true, null) };
        // A file and a folder cannot be compared together: the launcher returns 1 before Perform
        // runs, so Items stays null.
        Assert.Equal(1, RunLauncher(() => executor.Execute("\"" + this.left + "\" \"" + this.dir + "\"")));
        Assert.Null(executor.Items);
    }

    [Fact]
    public void NoHandlerExitsWithTwo()
    {
        var executor = new TestExecutor { Searcher = new StubSearcher(false, null) };
        // The stub reports no handler found, which gives exit code 2.
        Assert.Equal(2, RunLauncher(() => executor.Execute("\"" + this.left + "\" \"" + this.right + "\"")));
    }

    [Fact]
    public void HandlerThatDoesNotAnswerExitsWithTwo()
    {
        // A listener identity with no pipe behind it: the send times out.
        var silent = PipeIdentifier.Create(IpcCommand.PipePrefix, ListenerType.Standalone);
        var executor = new TestExecutor { Searcher = new StubSearcher(true, silent) };
        try
        {
            Assert.Equal(2, RunLauncher(() => executor.Execute("\"" + this.left + "\" \"" + this.right + "\"")));
        }
        finally
        {
            // Releases the listener the launcher set up in the process-wide IPCService instance,
            // so it does not carry over into the next test.
            IPCService.Instance.FinalizeListener();
        }
    }

    private EnvironmentType EnvironmentOf(string option)
    {
        var executor = new TestExecutor { Searcher = new StubSearcher(true, null), SkipPerform = true };
        RunLauncher(() => executor.Execute(option + " \"" + this.left + "\" \"" + this.right + "\""));
        // Reads the private environmentType field of Executor by reflection after the options are
        // parsed.
        return (EnvironmentType)typeof(Executor).GetField("environmentType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(executor);
    }

    // The launcher runs on the test thread: Mono's WinForms keeps to the thread that first made a
    // window, and the other WinForms tests make theirs on this one.
    private static int RunLauncher(Func<int> run)
    {
        return run();
    }

    /// <summary>
    /// Overrides two hooks: handler lookup returns the test's stub, and Perform records the
    /// compared items before deciding whether to run the real Perform.
    /// </summary>
    private sealed class TestExecutor : CompareExecutor
    {
        public IHandlerSearcher Searcher;
        public bool SkipPerform;
        public ComparedItemInfo[] Items;

        protected override IHandlerSearcher GetHandlerSearcher(bool isEmptyComparison)
        {
            return this.Searcher;
        }

        protected override int Perform()
        {
            // Items are taken before base.Perform, so they are available even when the real run
            // fails or is skipped.
            this.Items = this.GetAllComparedItems();
            return this.SkipPerform ? 0 : base.Perform();
        }
    }

    private sealed class StubSearcher : IHandlerSearcher
    {
        private readonly bool found;

        /// <summary>
        /// found drives both IsHandlerFound and IsHanlderReady; handler may be null when no send is
        /// expected.
        /// </summary>
        public StubSearcher(bool found, PipeIdentifier handler)
        {
            this.found = found;
            this.FoundHandler = handler;
        }

        public bool IsHandlerFound
        {
            get { return this.found; }
        }

        public bool IsFoundHandlerUpdating
        {
            get { return false; }
        }

        public PipeIdentifier FoundHandler { get; private set; }

        /// <summary>
        /// Ready exactly when found, whatever force is.
        /// </summary>
        public bool IsHanlderReady(bool force)
        {
            return this.found;
        }
    }

    // The app's adapter, but handling commands on the pipe's own thread (the test has no UI thread).
    private sealed class DirectAdapter : IIpcAdapter<IpcCommand, IpcResult>
    {
        private readonly IPCService.CodeCompareIpcAdapter inner = new IPCService.CodeCompareIpcAdapter();

        /// <summary>
        /// Both invoke the delegate at once on the calling thread, which is the pipe's own thread
        /// here.
        /// </summary>
        public object SafeInvoke(Delegate method, params object[] args) { return method.DynamicInvoke(args); }
        public void BeginInvoke(Delegate method, params object[] args) { method.DynamicInvoke(args); }
        public IpcResult GetProcessedResult() { return this.inner.GetProcessedResult(); }
        public IpcResult GetFailedResult() { return this.inner.GetFailedResult(); }
        public IpcResult GetTimeoutResult() { return this.inner.GetTimeoutResult(); }
        public bool AreResultsEqual(IpcResult a, IpcResult b) { return this.inner.AreResultsEqual(a, b); }
        public void SerializeCommand(Stream stream, ref IpcCommand command) { this.inner.SerializeCommand(stream, ref command); }
        public void DeserializeCommand(Stream stream, ref IpcCommand command) { this.inner.DeserializeCommand(stream, ref command); }
        public string GetPipePrefix() { return this.inner.GetPipePrefix(); }
        public int ResultToInt(IpcResult result) { return this.inner.ResultToInt(result); }
        public IpcResult IntToResult(int value) { return this.inner.IntToResult(value); }
        /// <summary>
        /// Set on the first ping and never reset; the reply work item in the first test waits on
        /// it.
        /// </summary>
        public readonly ManualResetEventSlim Pinged = new ManualResetEventSlim();

        public bool IsPingCommand(ref IpcCommand command)
        {
            // The inner adapter is asked twice, once to set Pinged and once for the return value,
            // so its answer is passed through unchanged.
            if (this.inner.IsPingCommand(ref command))
                this.Pinged.Set();
            return this.inner.IsPingCommand(ref command);
        }

        public IpcCommand GetPingCommand() { return this.inner.GetPingCommand(); }
        public string GetCommandName(ref IpcCommand command) { return this.inner.GetCommandName(ref command); }
        public AppCloseListenerBase GetAppCloseListener() { return this.inner.GetAppCloseListener(); }
    }
}
