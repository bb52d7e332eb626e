/*
 * Extension methods on a WPF Visual that convert lengths between logical units and device pixels
 * for that element's DPI, each forwarding to the matching Visual Studio DpiAwareness call for one
 * axis.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.VisualStudio.Utilities;

namespace VsUI
{
	public static class CodeCompareDpiHelper
	{
		public static double LogicalToDeviceScaleX(this Visual element, double value)
		{
			return DpiAwareness.LogicalToDeviceUnitsX(element, value);
		}

		public static double LogicalToDeviceScaleY(this Visual element, double value)
		{
			return DpiAwareness.LogicalToDeviceUnitsY(element, value);
		}

		public static double DeviceToLogicalScaleX(this Visual element, double value)
		{
			return DpiAwareness.DeviceToLogicalUnitsX(element, value);
		}

		public static double DeviceToLogicalScaleY(this Visual element, double value)
		{
			return DpiAwareness.DeviceToLogicalUnitsY(element, value);
		}
	}
}
