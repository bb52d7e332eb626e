using System;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Buttons of a <see cref="CustomMessageBox"/>. Ask and Donotaskagain return DialogResult.OK.
	/// </summary>
	[Flags]
	public enum CustomMessageBoxButtons
	{
		OK = 1,
		Cancel = 2,
		Yes = 4,
		No = 8,
		Ask = 16,
		Donotaskagain = 32,
		OKCancel = OK | Cancel,
		YesNo = Yes | No,
		YesNoCancelAsk = Yes | No | Cancel | Ask,
		YesNoDonotaskagainCancel = Yes | No | Donotaskagain | Cancel,
	}
}
