/*
 * Looks up keyboard shortcut text for commands through the DTE automation command list. An action
 * type is mapped to a command group GUID and ID by VsCommandService, and the matching Command is
 * then searched in a lazily built cache. The cache holds the commands of the three Code Compare
 * command sets, and a full DTE scan serves as a fallback that adds any hit to the cache. Each
 * binding string has its scope prefix, up to "::", removed.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Devart.CodeCompare;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Vs {

	internal class VsShortcutProvider : IShortcutProvider {
		private readonly VsCommandService commandService;
		private List<Command> _commandListCache;

		public VsShortcutProvider(VsCommandService commandService) {
			this.commandService = commandService;
		}

		/// <summary>
		/// Built on first access only when DTE is available as DTE2. Otherwise it stays null and is
		/// tried again on the next access. GUIDs are compared in the uppercase, braced form made by
		/// GetGuidString.
		/// </summary>
		private List<Command> CommandListCache {
			get {
				if (_commandListCache == null) {
					DTE2 dte = VsUtils.DTE as DTE2;
					if (dte != null) {
						_commandListCache = new List<Command>();

						string cmdSetGuid = GetGuidString(GuidList.GuidCodeCompareCmdSet);
						string ftCmdSetGuid = GetGuidString(GuidList.GuidFileCompareCmdSet);
						string dirCmdSetGuid = GetGuidString(GuidList.GuidFolderCompareCmdSet);
						foreach (Command command in dte.Commands) {
							string cmdGuid = (command.Guid ?? string.Empty).ToUpperInvariant();
							if (cmdGuid == cmdSetGuid || cmdGuid == ftCmdSetGuid || cmdGuid == dirCmdSetGuid) {
								_commandListCache.Add(command);
							}
						}
					}
				}
				return _commandListCache;
			}
		}

		public string GetShortcut(Type actionType) {

			List<string> bindingList = ParseCommandBinding(GetCommand(actionType));
			// Returns the first binding, or an empty string when the command or its bindings are
			// missing.
			return bindingList != null && bindingList.Count > 0 ? bindingList[0] : string.Empty;
		}

		/// <summary>
		/// Scans every DTE command on each call without using the cache, and compares the GUID
		/// case-sensitively against the uppercase braced form. Returns null when DTE is unavailable
		/// or no command matches.
		/// </summary>
		public List<string> GetShortcut(int ID, Guid groupGuid) {

			string groupGuidString = GetGuidString(groupGuid);

			
			DTE2 dte = VsUtils.DTE as DTE2;
			if(dte != null) {
				
				foreach (Command command in dte.Commands) {

					if((command.ID == ID) && (string.Equals(command.Guid, groupGuidString, StringComparison.InvariantCulture))) {
						return ParseCommandBinding(command);
					}
				}
			}
			
			return null;
		}

		public List<string> GetShortcuts(Type actionType) {
			return ParseCommandBinding(GetCommand(actionType));
		}

		private string GetGuidString(Guid guid) {
			// Wraps the uppercase GUID text in braces, the form that Command.Guid is compared
			// against.
			return string.Format("{{{0}}}", guid.ToString().ToUpperInvariant());
		}

		private Command GetCommand(Type actionType) {
			Guid cmdGroup;
			int cmdID;
			if(commandService.GetCommandByActionType(actionType, out cmdGroup, out cmdID)) {
				string cmdGuidString = GetGuidString(cmdGroup);
				return GetCommand(cmdGuidString, cmdID);
			}
			return null;
		}

		private Command GetCommand(string guidString, int commandID) {
			
			// A null cache means DTE was not available as DTE2.
			if(CommandListCache == null) {
				return null;
			}

			foreach(Command item in CommandListCache) {
				if(item.Guid == guidString && item.ID == commandID) {
					return item;
				}
			}

			// Fallback for commands outside the three cached sets. The match is case-insensitive,
			// and the command is added to the cache so the next lookup finds it there.
			DTE2 dte = VsUtils.DTE as DTE2;
			foreach(Command command in dte.Commands) {
				if(string.Equals(command.Guid, guidString, StringComparison.InvariantCultureIgnoreCase) && command.ID == commandID) {
					CommandListCache.Add(command);
					return command;
				}
			}
			
			return null;
		}

		private List<string> ParseCommandBinding(Command command) {
			if (command != null) {

				object[] bindings = command.Bindings as object[];
				if (bindings != null && bindings.Length > 0) {
					List<string> result = new List<string>();
					foreach (object binding in bindings) {
						string shortcut = binding != null ? binding.ToString() : string.Empty;
						if(!string.IsNullOrEmpty(shortcut)) {
							// Drops the scope prefix, so a binding such as "Global::Ctrl+K"
							// becomes "Ctrl+K". Null or empty bindings are skipped, so the list
							// can come back empty.
							result.Add(shortcut.Substring(shortcut.IndexOf("::") + 2));
						}
					}
					return result;
				}
			}
			// Null when there is no command or it has no bindings.
			return null;
		}
	}
}
