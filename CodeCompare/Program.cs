using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.CodeCompare.Studio;
using Devart.CodeEditor;
using Devart.Shell.Studio;

/// <summary>
/// The comparison app's start: the shell with its modules, run until its window closes. Paths given
/// to the app (and no shell option) are compared in this process once the window is up, as the
/// launcher would have them compared.
/// </summary>
internal static class Program
{
	[STAThread]
	private static void Main(string[] args)
	{
		CodeCompareShell shell = new CodeCompareShell(new StudioInitParameters(typeof(Program).Assembly.GetName().Name, new CodeEditorModule(), new CodeCompareModule(), new IpcStudioModule()));
		EventHandler compare = null;
		compare = (sender, e) =>
		{
			Application.Idle -= compare;
			if (shell.CommandLine is EmptyCommandLine)
				new ComparePipeExecutor().Execute(new List<string>(args));
		};
		if (args.Length > 0)
			Application.Idle += compare;
		shell.Run();
	}
}
