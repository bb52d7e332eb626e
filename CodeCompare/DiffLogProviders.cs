/*
 * Builds file system and tree providers for a path, each given the static service provider, so
 * SetServiceProvider must run before any Create call.
 */
using Devart.Common.IoC;
using Devart.FolderCompare;

internal static class DiffLogProviders
{
	private static IocServiceProvider sp;
	public static void SetServiceProvider(IocServiceProvider setServiceProvider)
	{
		sp = setServiceProvider;
	}

	public static IFileSystemOperations CreateFileSystemOperations(string path)
	{
		return new FileSystemNodeInfoProvider(sp, path);
	}

	public static ITreeProvider CreateTreeProvider(string path)
	{
		// The tree gets its own fresh node info provider on each call.
		return new FolderTreeProvider(path, CreateNodeInfoProvider(path));
	}

	private static INodeInfoProvider CreateNodeInfoProvider(string path)
	{
		return new FileSystemNodeInfoProvider(sp, path);
	}
}
