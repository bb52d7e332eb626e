/*
 * Adapts OLE drag-and-drop callbacks to a Windows Forms IDropTarget owner. Each callback wraps its
 * arguments in a DragEventArgs, forwards it to the matching owner method, and writes the effect
 * the owner picked back into pdwEffect. The last data object and the last effect are kept in
 * fields because OleDragOver gets no data object and must reuse the one seen at enter. OleDrop
 * clears both fields so the next drag starts fresh.
 */
namespace Devart.FileCompare
{
	using System;
	using Microsoft.CodeAnalysis;
	using Devart.Common;
	using Devart.Shell.Compare;

	using Microsoft.CodeAnalysis.CSharp;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using Microsoft.CodeAnalysis.VisualBasic;
	using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using Devart.CodeCompare;
using Devart.Shell.TextCompare;

	public class DropTargetAdapter : UnsafeNativeMethods.IOleDropTarget
	{
		private System.Windows.Forms.IDataObject oldDataObject;
		private System.Windows.Forms.DragDropEffects currentEffect;
		private System.Windows.Forms.IDropTarget owner;
		public DropTargetAdapter(System.Windows.Forms.IDropTarget owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// A null dataObj, as passed by OleDragOver, reuses the data object saved by the previous
		/// call; anything else is wrapped in a new DataObject. The incoming effect becomes the
		/// allowed effects and currentEffect the current one, and the data object is stored for the
		/// next call.
		/// </summary>
		private System.Windows.Forms.DragEventArgs createDragEventArgs(object dataObj, int keyState, NativeMethods.POINT point, int effect)
		{
			System.Windows.Forms.IDataObject proxyDataObject = null;
			if (dataObj == null)
			{
				proxyDataObject = this.oldDataObject;
			}
			else
			{
				proxyDataObject = new System.Windows.Forms.DataObject(dataObj);
			}
			System.Windows.Forms.DragEventArgs res = new System.Windows.Forms.DragEventArgs(proxyDataObject, keyState, point.x, point.y, (System.Windows.Forms.DragDropEffects)effect, this.currentEffect);
			this.oldDataObject = proxyDataObject;
			return res;
		}

		/// <summary>
		/// The low 32 bits hold x and the high 32 bits y; for example 0x0000000A00000014 gives x =
		/// 20, y = 10.
		/// </summary>
		private NativeMethods.POINT getPoint(long pointLong)
		{
			return new NativeMethods.POINT { x = (int)(pointLong & 0xFFFFFFFF), y = (int)((pointLong >> 0x20) & 0xFFFFFFFF) };
		}
		int UnsafeNativeMethods.IOleDropTarget.OleDragEnter(object dataObject, int keyState, long lpoint, ref int pdwEffect)
		{
			System.Windows.Forms.DragEventArgs dragEventArgs = this.createDragEventArgs(dataObject, keyState, this.getPoint(lpoint), pdwEffect);
			this.owner.OnDragEnter(dragEventArgs);
			// The owner may change Effect in its handler, so the value after the call is returned
			// to OLE and remembered for later DragEventArgs.
			pdwEffect = (int)dragEventArgs.Effect;
			this.currentEffect = dragEventArgs.Effect;
			return 0;
		}

		int UnsafeNativeMethods.IOleDropTarget.OleDragLeave()
		{
			this.owner.OnDragLeave(System.EventArgs.Empty);
			return 0;
		}

		int UnsafeNativeMethods.IOleDropTarget.OleDragOver(int grfKeyState, long lpoint, ref int pdwEffect)
		{
			System.Windows.Forms.DragEventArgs dragEventArgs = this.createDragEventArgs(null, grfKeyState, this.getPoint(lpoint), pdwEffect);
			this.owner.OnDragOver(dragEventArgs);
			pdwEffect = (int)dragEventArgs.Effect;
			this.currentEffect = dragEventArgs.Effect;
			return 0;
		}

		int UnsafeNativeMethods.IOleDropTarget.OleDrop(object dataObject, int keyState, long lpoint, ref int pdwEffect)
		{
			System.Windows.Forms.DragEventArgs dragEventArgs = this.createDragEventArgs(dataObject, keyState, this.getPoint(lpoint), pdwEffect);
			if (dragEventArgs != null)
			{
				this.owner.OnDragDrop(dragEventArgs);
				pdwEffect = (int)dragEventArgs.Effect;
			}
			else
			{
				pdwEffect = (int)System.Windows.Forms.DragDropEffects.None;
			}
			// Reset after a drop so a later OleDragOver cannot reuse this drag's data object or
			// effect.
			this.currentEffect = System.Windows.Forms.DragDropEffects.None;
			this.oldDataObject = null;
			return 0;
		}
	}
}
