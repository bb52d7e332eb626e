/*
 * Carries the document window frame that was active before a change and the one active after it.
 * VsSelectionObserver raises it with FrameChanged, and either frame may be null because both come
 * from as-casts.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
    public class FrameChangedEventArgs : EventArgs
    {
        public FrameChangedEventArgs(IVsWindowFrame oldFrame, IVsWindowFrame newFrame)
        {
            OldFrame = oldFrame;
            NewFrame = newFrame;
        }

        public IVsWindowFrame OldFrame { get; private set; }
        public IVsWindowFrame NewFrame { get; private set; }
    }
}
