using System;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// The comparison module of the standalone app: it registers the global services the
	/// comparison documents resolve and sets up the comparison commands, bars and UI contexts.
	/// </summary>
	[Guid("5D2C5C0B-4B0E-4D43-9A36-2E1E0E4D7A11")]
	internal sealed class CodeCompareModule : CommandTargetHelper, IModule
	{
		/// <summary>
		/// Called by the shell as the module is attached: registers the global services.
		/// </summary>
		public void Attach()
		{
			IocServiceProvider services = GlobalServices.ServiceProvider;
			services.Add(typeof(IActionService), typeof(ActionService));
			services.Add(typeof(IMessageService), typeof(MessageService));
		}

		/// <summary>
		/// Adds the comparison commands, bars and UI contexts.
		/// </summary>
		public void SetupUI()
		{
			CodeCompareUI.SetupUI();
		}

		public void Detach()
		{
		}

		public IToolWindowControl CreateToolWindowControl(Guid persistenceSlot)
		{
			return null;
		}

		public object GetService(Type serviceType)
		{
			return GlobalServices.ServiceProvider.GetService(serviceType);
		}

		public object GetService(Guid serviceGuid)
		{
			return null;
		}
	}
}
