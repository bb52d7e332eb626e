/*
 * A command line that stands in when arguments are not to be parsed. Every text property is null,
 * no option is ever found, and the collections are empty, so callers see no arguments whatever the
 * process was started with.
 */
using Devart.CodeCompare;
using Devart.Shell;
using System.Collections.Generic;

internal sealed class EmptyCommandLine : CommandLine
{
    public EmptyCommandLine()
    {
    }

    public override string Argument
    {
        get
        {
            return null;
        }
    }

    public override string ArgumentLine
    {
        get
        {
            return null;
        }
    }

    public override IList<string> Arguments
    {
        get
        {
            // A new empty list is built on each get, so anything a caller adds is gone on the next
            // read.
            return new List<string>();
        }
    }

    public override IList<CommandLineOption> Options
    {
        get
        {
            return new List<CommandLineOption>();
        }
    }

    public override string ExecutablePath
    {
        get
        {
            return null;
        }
    }

    public override string OutputRedirect
    {
        get
        {
            return null;
        }
    }

    public override string Text
    {
        get
        {
            return null;
        }
    }

    public override ICommandLineOption GetOption(string name)
    {
        return null;
    }

    public override bool HasOption(string name)
    {
        return false;
    }

    public override IList<ICommandLineOption> GetOptionAttributes(string name)
    {
        // This returns null rather than an empty list, so callers must check for null.
        return null;
    }
}
