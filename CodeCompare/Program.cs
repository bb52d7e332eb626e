using System;
using Devart.CodeCompare.Studio;
using Devart.CodeEditor;
using Devart.Shell.Studio;

/// <summary>The comparison app's start: the shell with its modules, run until its window closes.</summary>
internal static class Program
{
	[STAThread]
	private static void Main()
	{
		new CodeCompareShell(new StudioInitParameters(typeof(Program).Assembly.GetName().Name, new CodeEditorModule(), new CodeCompareModule(), new IpcStudioModule())).Run();
	}
}
