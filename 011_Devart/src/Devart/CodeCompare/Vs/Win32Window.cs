/*
 * Wraps a raw native window handle so it can be passed wherever WinForms expects an IWin32Window
 * owner.
 */
using System;
using System.Windows.Forms;

namespace Devart.CodeCompare.Vs
{
  public class Win32Window : IWin32Window
  {
    public Win32Window(IntPtr windowHandle)
    {
      hWnd = windowHandle;
    }

    #region IWin32Window Members

    public IntPtr Handle
    {
      get { return hWnd; }
    }

    #endregion

    private IntPtr hWnd;
  }
}
