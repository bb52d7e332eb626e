using Microsoft.VisualStudio.Shell;
using Devart.Common.IoC;

namespace Devart.CodeCompare.Vs
{
	/// <summary>
	/// Visual Studio Options action, register through the IoC
	/// </summary>
	public class VsOptionsAction : IAction
	{
		/// <summary>
		/// Opens the options page. A null package makes Execute throw NullReferenceException.
		/// </summary>
		readonly Package package;

		/// <summary>
		/// VS Options action constructor
		/// </summary>
		public VsOptionsAction(Package package)
		{
			this.package = package;
		}

		/// <summary>
		/// Options action card is always enabled
		/// </summary>
		public bool Enabled
		{
			get { return true; }
		}

		/// <summary>
		/// Options action description
		/// </summary>
		public string Description
		{
			get { return "Options"; }
		}

		/// <summary>
		/// Shows the general options page
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public bool Execute(params object[] args)
		{
			package.ShowOptionPage(typeof(OptionsPageGeneral));
			// The arguments are ignored, and the result is always true once the page call returns.
			return true;
		}
	}
}
