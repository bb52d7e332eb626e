/*
 * Holds one StructureNavigationControl built from the given service provider and exposes it as the
 * navigator's Control. Suppressed is only a stored flag, and Dispose disposes the control.
 */
using Devart.CodeCompare;
using Devart.Common.IoC;
using System.Windows.Forms;

namespace Devart.FileCompare
{
	public class StructureNavigator : IStructureNavigator
	{
		private readonly StructureNavigationControl navigationControl;
		private bool suppressed;

		public StructureNavigator(IocServiceProvider serviceProvider)
		{
			navigationControl = new StructureNavigationControl(serviceProvider);
		}

		public Control Control
		{
			get { return navigationControl; }
		}

		public bool Suppressed
		{
			get { return suppressed; }
			set { suppressed = value; }
		}
		
		public void Dispose()
		{
			navigationControl.Dispose();
		}
	}
}
