/*
 * Fixes the per-symbol memory estimate of the base memory tracking at 22, whatever the file size.
 */
using Devart.Common.IoC;
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
	public class VsMemoryTrackService : MemoryTrackService
	{
		private const int DefaultOneSymbolMemoryNeeds = 22;

		public VsMemoryTrackService(IocServiceProvider serviceProvider) : base(serviceProvider)
		{
		}

		protected override long GetOneSymbolMemoryNeeds(long fileSize)
		{
			// For default.
			return DefaultOneSymbolMemoryNeeds;
		}
	}
}
