namespace Devart.CodeEditor
{
	using System;
	using System.Runtime.InteropServices;

	using Devart.Shell;
	using Devart.Shell.Utils;
	using Devart.CodeEditor.Properties;

	/// <summary>
	/// The module for the Code Editor package.
	/// </summary>
	[Guid("59466D25-706C-48a8-9FF0-647908AF8343")]
	sealed class CodeEditorModule : CommandTargetHelper, IModule
	{
		private CodeEditorModuleCommandHandlers sqlEditorModuleCommandHandlers;

		/// <summary>
		/// Constructs the <c>CodeEditorModule</c> module.
		/// </summary>
		public CodeEditorModule()
		{
		}

		/// <summary>
		/// Called by the Environment as the module instance is attached to it.
		/// </summary>
		public void Attach()
		{
			// The factory is registered under its class GUID; documents are requested from it by
			// that GUID.
			ServiceManager.Documents.RegisterDocumentFactory(typeof(CodeEditorDocumentFactory).GUID, new CodeEditorDocumentFactory());
			// The handler object is kept in a field so it lives as long as the module.
			this.sqlEditorModuleCommandHandlers = new CodeEditorModuleCommandHandlers(this);
		}

		/// <summary>
		/// Implements the IModule.CreateToolWindowControl method.
		/// </summary>
		public IToolWindowControl CreateToolWindowControl(Guid persistenceSlot)
		{
			// This module provides no tool windows and no services, so both return null.
			return null;
		}

		/// <summary>
		/// Called by the Environment immediately before removing the module instance from use.
		/// </summary>
		public void Detach()
		{
		}
		/// <summary>
		/// Called after loading module to setup user interface.
		/// For register commands, command bar controls, un-part views, etc.
		/// </summary>
		public void SetupUI()
		{
			// Commands are grouped under the package GUID, the same GUID SetupUI uses when adding
			// each command.
			ServiceManager.Commands.RegisterCommandGroup(CodeEditorPackage.PackageGuid.ToString(), typeof(CodeEditorModule).GUID);
			CodeEditorUI.SetupUI();
		}

		/// <summary>
		/// Gets a service object.
		/// </summary>
		/// <param name="serviceType">The type of the requested service.</param>
		/// <returns>Service object which implements interface of
		/// requested type or <see langword="null"/> if the service was not found.</returns>
		public object GetService(Type serviceType)
		{
			return GetService(serviceType.GUID);
		}

		/// <summary>
		/// Gets a service object.
		/// </summary>
		/// <param name="serviceGuid">The requested service's guid.</param>
		/// <returns>Service object which implements interface of
		/// requested type or <see langword="null"/> if the service was not found.</returns>
		public object GetService(Guid serviceGuid)
		{
			return null;
		}
	}
}
