using System;
using System.Collections.Generic;

namespace Devart.Shell
{
	/// <summary>An editor whose outlining regions can be read, with notice of their changes.</summary>
	public interface ICollapsableEditor
	{
		event EventHandler BeforeCollapseChanged;

		event EventHandler AfterCollapseChanged;

		event EventHandler RegionScanCompleted;

		bool IsRegionScanCompleted { get; }

		IList<ICollapsableRegion> GetCollapsableRegions();
	}
}
