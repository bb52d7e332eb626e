/*
 * Keeps each command both in a list, for Commands, and in a dictionary keyed by name and group,
 * for FindCommand. Both are updated together, so one name and group pair maps to one command.
 * Update and invoke requests go through Route, which walks the sequence GetTargets yields and
 * returns the first status that IsHandled accepts. GetTargets finds the active document through
 * ServiceManager on each request, so a change of active document takes effect on the next update
 * or invocation.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// Holds the commands and routes their updates and invocations: first to the active document's
	/// view and the active document, then to the global targets, latest added first. The first
	/// target that knows the command decides; a command nobody handles is disabled.
	/// </summary>
	public sealed class CommandService : ICommandService
	{
		private readonly List<ICommand> commands = new List<ICommand>();
		private readonly Dictionary<string, ICommand> index = new Dictionary<string, ICommand>();
		private readonly Dictionary<string, Guid> groups = new Dictionary<string, Guid>();
		private readonly List<ICommandTarget> targets = new List<ICommandTarget>();

		public IList<ICommand> Commands
		{
			get { return this.commands.AsReadOnly(); }
		}

		public ICommand AddCommand(string name, string group, string groupName, string text, string toolTip, int imageIndex, CommandBehaviour behaviour)
		{
			Command command = new Command(name, group, groupName, text, toolTip, imageIndex, behaviour);
			ICommand existing;
			// A command re-added under the same name and group replaces the old one in both the
			// list and the index, so Commands never holds two entries for one key. The new command
			// goes to the end.
			if (this.index.TryGetValue(GetKey(name, group), out existing))
				this.commands.Remove(existing);
			this.index[GetKey(name, group)] = command;
			this.commands.Add(command);
			return command;
		}

		public void RegisterCommandGroup(string group, Guid guid)
		{
			this.groups[group] = guid;
		}

		public ICommand FindCommand(string name, string group)
		{
			ICommand command;
			this.index.TryGetValue(GetKey(name, group), out command);
			return command;
		}

		public void AddCommandTarget(ICommandTarget target)
		{
			this.targets.Add(target);
		}

		public CommandStatus UpdateCommand(ICommand command, object parameter)
		{
			CommandStatus status = this.Route(command, parameter, false);
			// This method only clears Enabled; nothing here sets it back to true. For example,
			// NotSupported from every target counts as unhandled, so the command is disabled.
			if (!IsHandled(status) || status == CommandStatus.Disable)
				command.Enabled = false;
			return status;
		}

		public CommandStatus InvokeCommand(ICommand command, object parameter)
		{
			return this.Route(command, parameter, true);
		}

		private CommandStatus Route(ICommand command, object parameter, bool invoke)
		{
			// With no targets the result is NotSupported. Otherwise, when nobody handles the
			// command, the last target's unhandled status (NotSupported, Unknown or
			// ResumeNextHandler) is returned.
			CommandStatus status = CommandStatus.NotSupported;
			foreach (ICommandTarget target in this.GetTargets())
			{
				status = invoke ? target.InvokeCommand(command, parameter) : target.UpdateCommand(command, parameter);
				if (IsHandled(status))
					return status;
			}
			return status;
		}

		private IEnumerable<ICommandTarget> GetTargets()
		{
			IDocumentService documents = ServiceManager.TryGetService<IDocumentService>();
			IDocument document = documents != null ? documents.ActiveDocument : null;
			if (document != null)
			{
				// The view control is preferred when it is a command target and is not the
				// document itself; otherwise the document is tried. Only one of the two is
				// yielded, so the document is not asked when its view control is a target.
				if (document.Window != null && document.Window.ActiveView != null && document.Window.ActiveView.Control is ICommandTarget && document.Window.ActiveView.Control != document)
					yield return (ICommandTarget)document.Window.ActiveView.Control;
				else if (document is ICommandTarget)
					yield return (ICommandTarget)document;
			}
			// As an iterator, this runs lazily: enumeration stops as soon as Route gets a handled
			// status, so later targets are never asked.
			for (int i = this.targets.Count - 1; i >= 0; i--)
				yield return this.targets[i];
		}

		private static bool IsHandled(CommandStatus status)
		{
			// A target that returns ResumeNextHandler is treated as not handling the command, so
			// the next target is asked.
			return status != CommandStatus.NotSupported && status != CommandStatus.Unknown && status != CommandStatus.ResumeNextHandler;
		}

		private static string GetKey(string name, string group)
		{
			// The newline separator keeps pairs apart: ("ab","c") gives "ab\nc" and ("a","bc")
			// gives "a\nbc", whereas plain concatenation would give "abc" for both.
			return name + "\n" + group;
		}
	}
}
