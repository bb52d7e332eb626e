using System;

namespace Devart.Shell
{
	/// <summary>A document that tells when it starts loading its content.</summary>
	public interface ILoadingNotifier
	{
		event EventHandler Loading;
	}
}
