/*
 * Estimates the memory each compared file would need, and probes for it by actually allocating
 * that many 1 MiB blocks. Files that fail the probe are collected in a list. A nesting counter
 * delays the report until the outermost Begin/End pair closes, so several checks wrapped by one
 * caller produce a single message box listing every failed file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
  public class MemoryTrackService
  {
    private readonly IocServiceProvider serviceProvider;
    private List<string> notEnoughMemoryFiles;
    /// <summary>
    /// Nesting depth of Begin/EndTrackMemory; the report is shown only when this returns to zero.
    /// </summary>
    private int lockCount;

    public MemoryTrackService(IocServiceProvider serviceProvider)
    {
      this.serviceProvider = serviceProvider;
      notEnoughMemoryFiles = new List<string>();
      lockCount = 0;
    }

    public void BeginTrackMemory()
    {
      lockCount++;
    }

    public bool CheckMemory(FileCompareUnit unit)
    {
      BeginTrackMemory();
      try
      {
        if (!String.IsNullOrEmpty(unit.ComparedFile.File))
        {
          CollectGarbage();
          
          // A path that no longer exists counts as passing and is not reported.
          if (!File.Exists(unit.ComparedFile.File))
            return true;
          
          long fileSize = new FileInfo(unit.ComparedFile.File).Length;
          // Example: a 10,485,760-byte file needs 10,485,760 × 33 + 56,623,104 = 402,653,184
          // bytes, so the probe allocates 384 blocks of 1 MiB.
          long memNeeded = fileSize * GetOneSymbolMemoryNeeds(fileSize) + GetComparisonMemoryNeeds(fileSize);
          if (!CheckMemory(memNeeded))
          {
            Tracer.WriteInfo(String.Format("{0} file has not enough memory", unit.ComparedFile.File));
            notEnoughMemoryFiles.Add(unit.ComparedFile.File);
            return false;
          }
        }
        return true;
      }
      finally
      {
        EndTrackMemory();
      }
    }

    public void EndTrackMemory()
    {
      lockCount--;
      // Each CheckMemory call wraps itself in Begin/End, so a caller that does not wrap several
      // calls gets a separate message for each failing file.
      if (lockCount == 0 && notEnoughMemoryFiles.Count > 0)
      {
        StringBuilder buf = new StringBuilder("The following files will not be compared due to the lack of free memory:");
        buf.AppendLine();
        foreach (string s in notEnoughMemoryFiles)
          buf.AppendLine(s);
        // Without a message service the list is still cleared, so failures are dropped silently.
        if (serviceProvider.CanResolve(typeof (IMessageService)))
          serviceProvider.Resolve<IMessageService>().ShowMessage(buf.ToString(), MessageBoxIcon.Exclamation);
        notEnoughMemoryFiles.Clear();
      }
    }

    /// <summary>
    /// Gets compare requirements for file size
    /// </summary>
    protected virtual long GetComparisonMemoryNeeds(long fileSize)
    {
      return 56623104L;
    }


    /// <summary>
    /// Gets one symbol memory requirements 
    /// </summary>
    protected virtual long GetOneSymbolMemoryNeeds(long fileSize)
    {
      return 33;
    }

    /// <summary>
    /// Checks memory for needed amount of memory
    /// </summary>
    /// <param name="lMemory">bytes</param>
    private bool CheckMemory(long lMemory)
    {
      try
      {
        // Integer division truncates, so a request under 1 MiB allocates nothing and passes. The
        // blocks become garbage as soon as the method returns.
        byte[][] mem = new byte[lMemory / 1048576][];
        for (int i = 0; i < mem.Length; i++)
          mem[i] = new byte[1048576];
      }
      catch (OutOfMemoryException)
      {
        return false;
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }

    private void CollectGarbage()
    {
      GC.Collect();
      GC.WaitForPendingFinalizers();
    }
  }
}
