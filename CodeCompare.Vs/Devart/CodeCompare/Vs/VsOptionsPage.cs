using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Microsoft.VisualStudio.Shell;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// A page of Visual Studio's Tools, Options dialog that shows one of the app's options pages:
    /// filled when shown, applied on OK, discarded on Cancel.
    /// </summary>
    public abstract class VsOptionsPage<T> : DialogPage where T : BaseOptionsControl, new()
    {
        private T control;

        protected override IWin32Window Window
        {
            get { return control ?? (control = new T()); }
        }

        protected override void OnActivate(CancelEventArgs e)
        {
            base.OnActivate(e);
            ((T)Window).LoadToControls();
        }

        protected override void OnApply(PageApplyEventArgs e)
        {
            if (e.ApplyBehavior == ApplyKind.Apply)
                control.ApplyChanges();
            base.OnApply(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (control != null)
                control.DiscardChanges();
            base.OnClosed(e);
        }
    }
}
