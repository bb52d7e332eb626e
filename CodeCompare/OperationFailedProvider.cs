/*
 * Reports a failed operation's exception by passing it, with this provider as sender, to
 * ServiceManager.HandleExceptionThreadSafe.
 */
using System;
using Devart.CodeCompare;
using Devart.CodeEditor;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;


internal sealed class OperationFailedProvider : OperationFailedProviderBase
{
	public OperationFailedProvider()
	{
	}
	public override void ShowError(Exception exception)
	{
		ServiceManager.HandleExceptionThreadSafe(this, exception);
	}
}
