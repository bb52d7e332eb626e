/*
 * Gives the memory tracker a fixed estimate of 22 per symbol, whatever the file size.
 */
using Devart.Common.IoC;
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
	public class VsMemoryTrackService : MemoryTrackService
	{
		public VsMemoryTrackService(IocServiceProvider serviceProvider) : base(serviceProvider)
		{
		}

		protected override long GetOneSymbolMemoryNeeds(long fileSize)
		{
			return 22;
		}
	}
}
