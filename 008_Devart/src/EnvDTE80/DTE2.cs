/*
 * Declares the COM DTE2 interface, derived from _DTE, with only the Name property and the
 * Properties indexer that VsPropertyProvider reads.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EnvDTE;

namespace EnvDTE80
{
	[Guid("2EE1E9FA-0AFE-4348-A89F-ED9CB45C99CF")]
	[ComImport, TypeIdentifier]
	public interface DTE2 : _DTE
	{
		[DispId(0)]
		string Name { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }

		/// <summary>
		/// Placeholder that fills the slots between Name and the indexer, so the indexer maps to
		/// its COM vtable slot.
		/// </summary>
		[SpecialName]
		void _VtblGap1_14();

		[DispId(212), IndexerName("Properties")]
		Properties this[[In, MarshalAs(UnmanagedType.BStr)] string Category, [In, MarshalAs(UnmanagedType.BStr)] string Page]
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(212)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
