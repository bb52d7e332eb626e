/*
 * Holds a static FrameInfo table keyed by file path: Push stores a frame, Pop claims one frame by
 * path, and PopAll drains the rest.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Vs
{
    internal static class BorrowedFramesService
    {
        public static void Push(FrameInfo frameInfo)
        {
            // Lowercasing makes keys case-insensitive, and a null path maps to the empty key;
            // pushing the same path again replaces the earlier frame.
            borrowedFrames[(frameInfo.FilePath ?? string.Empty).ToLowerInvariant()] = frameInfo;
        }

        public static FrameInfo Pop(string filePath)
        {
            filePath = (filePath ?? string.Empty).ToLowerInvariant();
            FrameInfo frameInfo;
            // A frame is handed out once because it is removed here; an unknown path yields null.
            if (borrowedFrames.TryGetValue(filePath, out frameInfo))
            {
                borrowedFrames.Remove(filePath);
                return frameInfo;
            }
            return null;
        }

        public static FrameInfo[] PopAll()
        {
            FrameInfo[] result = new FrameInfo[borrowedFrames.Count];
            borrowedFrames.Values.CopyTo(result, 0);
            borrowedFrames.Clear();
            return result;
        }

        private static Dictionary<string, FrameInfo> borrowedFrames = new Dictionary<string, FrameInfo>();
    }
}
