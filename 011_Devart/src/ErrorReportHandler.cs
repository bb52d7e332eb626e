/*
 * Builds the plain-text sections of an error report inside Visual Studio. AddErrorReportText
 * chooses, by section type, which helpers append to the caller's StringBuilder. Each helper writes
 * a header framed by DelimiterTop and DelimiterBottom, then reads one source: the exception chain,
 * open window frames, solution projects, loaded assemblies and add-ins, registry and Win32 system
 * data, or process statistics. Most of these reads catch their own failures and write "No data
 * available." or a similar line instead, so one failing source still lets the rest of that section
 * be written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.CodeCompare.Vs;
using Devart.Common;
using Devart.Shell.Utils;
using Devart.Shell;
using Process = System.Diagnostics.Process;

internal sealed partial class ErrorReportHandler : ErrorHandlerBase
{
  /// <summary>
  /// Appends one report section chosen by type, and a type matched by no branch appends nothing.
  /// Environment writes open frames before the project summary, and Components writes loaded
  /// assemblies before the add-in listing.
  /// </summary>
  public override void AddErrorReportText(ErrorReportInfoType type, StringBuilder sb, object sender, Exception e, IProductInfo productInfo)
  {
    if (type == ErrorReportInfoType.General)
      ProductInfo_ErrorReporting(sb, productInfo);
    else if (type == ErrorReportInfoType.Exception)
      Exception_ErrorReport(sb, sender, e, 0);
    else if (type == ErrorReportInfoType.Environment)
    {
      OpenViews_ErrorReporting(sb);
      Operational_ErrorReporting(sb);
    }

    else if (type == ErrorReportInfoType.Components)
    {
      LoadedAssemblies_ErrorReporting(sb);
      sb.Append(GetComponentsReport());
    }

    else if (type == ErrorReportInfoType.System)
      Environment_ErrorReporting(sb);
    else if (type == ErrorReportInfoType.Miscellaneous)
      MemoryUsage_ErrorReporting(sb);
  }

  /// <summary>
  /// Returns two sections: enabled add-ins found through the PackageInfoService, and DTE add-ins.
  /// Each has its own try block, so a failure in the first still lets the second run. An exception
  /// midway keeps the lines already written and then adds "No data available.".
  /// </summary>
  public static string GetComponentsReport()
  {
    StringBuilder sb = new StringBuilder();
    sb.AppendFormat("{0}{1}AddonEnabled{0}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);

    try
    {
      object addins = VsUtils.ServiceProvider.GetService(typeof(PackageInfoService));
      if (addins != null)
      {
        // Members are reached by reflection by name, so a missing AddIns,
        // SatelliteDllAddInAgentInstance, Name, AddInVersion or Enabled member throws at run time
        // and lands in the catch below.
        IEnumerable iAddins = addins.GetType().InvokeMember("AddIns", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, addins, null) as IEnumerable;
        if (iAddins != null)
        {
          foreach (object addin in iAddins)
          {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;
            object iComponentAddInInstance = addin.GetType().InvokeMember("SatelliteDllAddInAgentInstance", flags, null, addin, null);
            // Add-ins without a satellite agent instance are skipped without output.
            if (iComponentAddInInstance != null)
            {
              Type iCAType = iComponentAddInInstance.GetType();
              string name = (string)iCAType.InvokeMember("Name", flags, null, iComponentAddInInstance, null);
              Version version = (Version)iCAType.InvokeMember("AddInVersion", flags, null, iComponentAddInInstance, null);
              bool enabled = (bool)iCAType.InvokeMember("Enabled", flags, null, iComponentAddInInstance, null);

              // A disabled add-in prints "Enabled: " with nothing after it rather than False.
              sb.AppendFormat("Name: {0}{3}Version: {1}{3}Enabled: {2}{3}", name, version, enabled ? "True" : String.Empty, Environment.NewLine);
            }
          }
        }
      }
    }
    catch
    {
      sb.AppendFormat("No data available.{0}", Environment.NewLine);
    }

    try
    {
      sb.AppendFormat("{0}{1}Addons{0}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);

      // A missing DTE and an empty add-in collection both give the same "No data available." line
      // as a failure does.
      if (VsUtils.DTE == null || VsUtils.DTE.AddIns.Count == 0)
        sb.AppendFormat("No data available.{0}", Environment.NewLine);
      else
      {
        foreach (AddIn addIn in VsUtils.DTE.AddIns)
          sb.AppendFormat("Name: {0}{2}GUID: {1}{2}", addIn.Name, addIn.Guid, Environment.NewLine);
      }
    }
    catch
    {
      sb.AppendFormat("No data available.{0}", Environment.NewLine);
    }

    return sb.ToString();
  }

  /// <summary>
  /// Writes the product header, then the product name and file version only when they are
  /// non-empty. It then writes the full name, location and GAC flag of the assembly that defines
  /// the productInfo type, and the CLR runtime version. productInfo must not be null, because its
  /// type is read first.
  /// </summary>
  static void ProductInfo_ErrorReporting(StringBuilder sb, IProductInfo productInfo)
  {
    Assembly asm = productInfo.GetType().Assembly;
    string productName = Application.ProductName;
    string productVersion = productInfo.GetString(ProductInfoString.FileVersion);

    // Unlike the other headers, this one starts with no newline, and the bottom delimiter is
    // written both before and after the start-trimmed top delimiter.
    sb.AppendFormat("{1}{0}{1}{2}", DelimiterTop.TrimStart(), DelimiterBottom, Environment.NewLine);
    if (!String.IsNullOrEmpty(productName))
      sb.Append("Product name: " + productName + Environment.NewLine);
    if (!String.IsNullOrEmpty(productVersion))
      sb.Append("Product version: " + productVersion + Environment.NewLine);

    sb.Append("Assembly name: ");
    sb.Append(asm.FullName);
    sb.Append(Environment.NewLine);

    // The location goes on its own line with no label, and its closing newline comes after the
    // licensing check below.
    sb.Append(asm.Location);

    ILaysenseInfo laysenseInfo = productInfo as ILaysenseInfo;
    if (laysenseInfo != null && laysenseInfo.LaysenseStatus != LaysenseStatus.Unknown)
    {
      sb.Append("".Trim());
    }

    sb.Append(Environment.NewLine);

    sb.Append("Assembly global: ");
    sb.Append(asm.GlobalAssemblyCache.ToString());
    sb.Append(Environment.NewLine);

    sb.Append("Runtime version: ");
    sb.Append(Environment.Version);
  }

  /// <summary>
  /// Writes one exception, then recurses on InnerException with level raised by one, and stops when
  /// the chain reaches null. Only level 0 writes the section header, so a chain of three exceptions
  /// yields one header and three blocks, each preceded by a blank line.
  /// </summary>
  static void Exception_ErrorReport(StringBuilder sb, object sender, Exception e, int level)
  {
    if (e == null)
      return;

    if (level == 0)
      sb.AppendFormat("{0}{1}Exceptions{0}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);

    sb.Append(Environment.NewLine);

    sb.Append("Exception --> Message: ");
    sb.Append(e.Message);
    sb.Append(Environment.NewLine);

    sb.Append("Exception --> Source: ");
    sb.Append(e.Source);
    sb.Append(Environment.NewLine);

    sb.Append("Exception --> Target Site: ");
    sb.Append(e.TargetSite);
    sb.Append(Environment.NewLine);

    sb.Append("Exception --> Help Link: ");
    sb.Append(e.HelpLink);
    sb.Append(Environment.NewLine);

    sb.Append("Exception --> Type: ");
    sb.Append(e.GetType().ToString());
    sb.Append(Environment.NewLine);

    // The stack trace is reshaped with string replacements before it is appended, and a null or
    // empty trace appends nothing.
    string st = e.StackTrace;
    if (!String.IsNullOrEmpty(st))
    {
      st = st.Replace(" in ", "{0}{1}In ");
      st = st.Replace(":line ", String.Empty);
    }

    sb.Append("Exception --> Stack Trace: ");
    sb.Append(Environment.NewLine);
    sb.Append(st);

    sb.Append(Environment.NewLine);

    Exception_ErrorReport(sb, sender, e.InnerException, level + 1);
  }

  /// <summary>
  /// Lists open window frames. Comparison panes are written one line each, while every other frame
  /// is reduced to a description string and grouped, so three editor frames with the same
  /// description give one entry with count 3. Any exception appends "No data available." after
  /// whatever was already written.
  /// </summary>
  static void OpenViews_ErrorReporting(StringBuilder sb)
  {
    sb.AppendFormat("{0}{1}OpenFrames{0}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);

    var collection = new Dictionary<string, int>();
    try
    {
      foreach (var proto in VsDocumentUtils.EnumerateWindowFrames())
      {
        string id = null;
        object window_pane;
        proto.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out window_pane);
        // For a ComparePane, the line is built from the descriptions of its own inner frames,
        // joined with ", ".
        var folder = window_pane as ComparePane;
        if (folder != null)
        {
          bool first = false;
          id = "FolderCompare:{0}";
          foreach (var vsFrame in folder.GetWindowFrames())
          {
            if (first)
              id += ", ";
            id += GetFrameInformation(vsFrame);
            first = true;
          }

        }

        // A VsFolderCompareWindowPane gets the plain id "FolderCompare", which replaces any id
        // built above.
        if (window_pane is VsFolderCompareWindowPane)
          id = "FolderCompare";

        if (id != null)
        {
          sb.AppendLine(id);
          continue;
        }

        // other windows
        string str = GetFrameInformation(proto);
        if (collection.ContainsKey(str))
          ++collection[str];
        else
          collection.Add(str, 1);
      }

      {
        // Despite its name, first becomes true after the first entry, and it makes every later
        // entry start on a new line.
        bool first = false;
        foreach (var item in collection)
        {
          if (first)
            sb.AppendLine();
          sb.AppendFormat("{0}\r\n  Count:\r\n  {1}", item.Key, item.Value);
          first = true;
        }
      }
    }
    catch
    {
      sb.Append("No data available.");
    }
  }

  /// <summary>
  /// Describes a frame by the extension of its caption, the name of its language service and that
  /// service's GUID, with the extension placed before the "Guid:" label. Any exception while
  /// reading them leaves the default "No data available.".
  /// </summary>
  static string GetFrameInformation(IVsWindowFrame frame)
  {
    string result = "No data available.";
    try
    {
      object objCaption;
      frame.GetProperty((int)__VSFPROPID.VSFPROPID_Caption, out objCaption);
      var langServiceGuid = VsLanguageServiceUtils.GetLanguageServiceGuidByFrame(frame);
      result = String.Format("LanguageService: {1}{0}Guid: {2}", GetExtensionMultiple(objCaption as string),
        VsLanguageServiceUtils.GetLanguageServiceName(langServiceGuid), langServiceGuid);
    }
    catch
    {
    }

    return result;
  }

  /// <summary>
  /// Returns the text from the last dot on, so "Form1.Designer.cs" gives ".cs". A null title or a
  /// title without a dot gives "No data available.".
  /// </summary>
  static string GetExtensionMultiple(string title)
  {
    if (title != null)
    {
      int length = title.LastIndexOf(".");
      if (length >= 0)
        return title.Substring(length);
    }

    return "No data available.";
  }

  /// <summary>
  /// Writes one entry per solution project with its file extension, project type name and file
  /// count. A missing solution service, or a failure while listing project files, ends the section
  /// early with a single message.
  /// </summary>
  static void Operational_ErrorReporting(StringBuilder sb)
  {
    sb.AppendFormat("{0}{1}Operational state{0}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);

    IVsSolution2 sln = null;
    try
    {
      sln = VsUtils.ServiceProvider.GetService(typeof(SVsSolution)) as IVsSolution2;
    }
    catch
    {
    }
    if (sln == null)
    {
      sb.AppendLine("Available solution services not found");
      return;
    }


    string[] names = null;

    #region Get projects

    try
    {
      uint cActual;
      // The first call uses a zero-sized buffer and only returns the project count. The array is
      // then sized to that count, and the second call fills in the names.
      sln.GetProjectFilesInSolution(0, 0, null, out cActual);

      names = new string[cActual];

      sln.GetProjectFilesInSolution(0, cActual, names, out cActual);
    }
    catch
    {
      sb.AppendFormat("Error while obtaining solution files");
      return;
    }

    #endregion

    bool first = true;

    foreach (var projname in names)
    {
      // Blank names are skipped without output.
      if (string.IsNullOrWhiteSpace(projname))
        continue;

      int countItems = 0;
      string extension;
      object oPrjName;

      // Any failure for one project writes a failure line and moves on to the next project, so one
      // bad project does not hide the rest. This includes a null type name whose ToString throws.
      try
      {
        #region Getting project information

        extension = "Extension: " + Path.GetExtension(projname);

        IVsHierarchy iProjHier;
        sln.GetProjectOfUniqueName(projname, out iProjHier);

        string stringProjRef;
        sln.GetProjrefOfProject(iProjHier, out stringProjRef);

        sln.GetProjectInfoOfProjref(stringProjRef, (int)__VSHPROPID.VSHPROPID_TypeName, out oPrjName);

        object project;
        // Files are counted only when the hierarchy's automation object is a DTE Project;
        // otherwise the count stays 0.
        iProjHier.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out project);
        Project vsproj = project as Project;
        if (vsproj != null && vsproj.ProjectItems != null)
          countItems = getFilesRecursion(vsproj.ProjectItems);
        if (string.IsNullOrWhiteSpace(oPrjName.ToString()))
          oPrjName = "No data available.";
        #endregion
      }
      catch
      {
        sb.AppendFormat("No solution services available.{0}", Environment.NewLine);
        continue;
      }

      // Entries after the first start on a new line, and failure lines written in the catch above
      // leave this flag unchanged.
      if (first)
        first = false;
      else
        sb.AppendLine();

      sb.AppendFormat("{0}\r\n  Name: {1}\r\n  Files: {2}", extension, oPrjName, countItems);
    }
  }

  /// <summary>
  /// Counts files recursively. An item with child items adds only its children's count, not its own
  /// FileCount. A leaf adds its FileCount unless its Kind is the physical-folder GUID or does not
  /// parse as a GUID. For example, a folder holding two leaf files with FileCount 1 each adds 2.
  /// </summary>
  static int getFilesRecursion(ProjectItems prItems)
  {
    int countFiles = 0;
    foreach (ProjectItem item in prItems)
    {
      if (item.ProjectItems.Count > 0)
        countFiles += getFilesRecursion(item.ProjectItems);
      else
      {
        if(Guid.TryParse(item.Kind,out var itemtype) && itemtype != VSConstants.GUID_ItemType_PhysicalFolder )
          countFiles += item.FileCount;
      }
    }
    return countFiles;
  }

  static void LoadedAssemblies_ErrorReporting(StringBuilder sb)
  {
    sb.AppendFormat("{0}{1}Loaded Assemblies{0}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);

    foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
    {
      var asmname = asm.GetName();
      sb.AppendFormat("ASMName:{0}{3}Version: {1}{3}CodeBase {2}{3}", asmname.FullName, asmname.Version, (asmname.CodeBase ?? String.Empty).Replace("file:///", String.Empty), Environment.NewLine);
    }
  }

  /// <summary>
  /// Writes OS and hardware details, the CPU identifier from the registry with the OS bitness, and
  /// the OS version. On Windows major version 6 or later it also writes the UAC setting and the
  /// token elevation type.
  /// </summary>
  static void Environment_ErrorReporting(StringBuilder sb)
  {
    sb.AppendFormat("{0}{1}Environment{0}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);

    GetOSInformation(sb);
    sb.Append(Environment.NewLine);

    RegistryKey subKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\Description\System\CentralProcessor\0");
    if (subKey != null)
    {
      sb.Append("Processor architecture: " + subKey.GetValue("Identifier") + (String.Empty + " * ") + getProcessorArchitecture() + Environment.NewLine);

      subKey.Close();
    }

    sb.Append("OSVersion: " + (Environment.OSVersion == null ? String.Empty : Environment.OSVersion.ToString()) + Environment.NewLine);
    if (Environment.OSVersion.Version.Major >= 6)
    {
      string userAccessControl = "Disabled";
      subKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\System");
      if (subKey != null)
      {
        // An EnableLUA value of "1" reads as Enabled and "0" as Disabled. Any other value gives
        // "No data available.", and a missing key or value leaves the default Disabled.
        object result = subKey.GetValue("EnableLUA");
        if (result != null)
        {
          if (result.ToString() == "1")
            userAccessControl = "Enabled";
          else if (result.ToString() == "0")
            userAccessControl = "Disabled";
          else
            userAccessControl = "No data available.";
        }

        subKey.Close();
      }

      sb.Append("User Account Control: " + userAccessControl + Environment.NewLine);
      GetTokenInformation(sb);
    }
  }

  static string getProcessorArchitecture()
  {
    // Reports the bitness of the operating system, not of the current process.
    return Environment.Is64BitOperatingSystem ? "x64" : "x86";
  }

  /// <summary>
  /// Reads the elevation type of the current process token into an int-sized unmanaged buffer. The
  /// finally block frees that buffer on every path after it is allocated.
  /// </summary>
  static void GetTokenInformation(StringBuilder sb)
  {
    IntPtr hTok = IntPtr.Zero;

    Process currentProcess = Process.GetCurrentProcess();
    IntPtr hProc = IntPtr.Zero;
    try
    {
      // Failing to get the process handle, whether by an exception or by a zero handle, ends with
      // an "Access is denied" line.
      hProc = currentProcess.Handle;
      if (hProc == IntPtr.Zero)
        throw new InvalidOperationException("Failed to obtain process handle");
    }
    catch (NotSupportedException e)
    {
      sb.AppendFormat("Access is denied: {0}{1}", e.Message, Environment.NewLine);
      return;
    }
    catch (InvalidOperationException e)
    {
      sb.AppendFormat("Access is denied: {0}{1}", e.Message, Environment.NewLine);
      return;
    }

    if (!UnsafeNativeMethods.OpenProcessToken(hProc, 0x8, out hTok))
    {
      sb.AppendLine("Failed to obtain token of the current process");
      return;
    }

    NativeMethods.TOKEN_ELEVATION_TYPE elevationType = NativeMethods.TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault;
    uint cbTokenInfo = (uint)Marshal.SizeOf(typeof(int));
    uint cbResult = 0;
    IntPtr pTokInfo = Marshal.AllocHGlobal((int)cbTokenInfo);
    try
    {
      // The call must succeed and must report exactly the buffer size; otherwise the value is not
      // read and a failure line is written.
      if (!UnsafeNativeMethods.GetTokenInformation(hTok, NativeMethods.TOKEN_INFORMATION_CLASS.TokenElevationType, pTokInfo, cbTokenInfo, out cbResult) ||
          cbTokenInfo != cbResult)
      {
        sb.AppendLine("Failed to obtain token information");
        return;
      }

      elevationType = (NativeMethods.TOKEN_ELEVATION_TYPE)Marshal.ReadInt32(pTokInfo);

      // Full maps to "Full user (elevated)", Limited maps to "Administrator", and any other type,
      // Default included, maps to "Computer Administrator".
      string elevationTypeSValue = "Computer Administrator";
      if (elevationType == NativeMethods.TOKEN_ELEVATION_TYPE.TokenElevationTypeFull)
      {
        elevationTypeSValue = "Full user (elevated)";
      }
      else if (elevationType == NativeMethods.TOKEN_ELEVATION_TYPE.TokenElevationTypeLimited)
      {
        elevationTypeSValue = "Administrator";
      }

      sb.AppendLine("Session user privilevel: " + elevationTypeSValue);
    }
    finally
    {
      Marshal.FreeHGlobal(pTokInfo);
    }
  }

  /// <summary>
  /// Writes the processor architecture and count, video adapter entries, and memory totals.
  /// </summary>
  static void GetOSInformation(StringBuilder sb)
  {
    Version version = Environment.OSVersion.Version;
    NativeMethods.SYSTEMINFO info = new NativeMethods.SYSTEMINFO();

    {
      RegistryKey registryKey;
      // bIsWow64 starts true only on Windows 5.1 or later, and IsWow64Process then overwrites it
      // through ref. A 32-bit process on 64-bit Windows gets native system info; otherwise
      // GetSystemInfo fills info.
      bool bIsWow64 = version.Major > 5 || (version.Major == 5 && version.Minor >= 1);

      if (bIsWow64 && UnsafeNativeMethods.IsWow64Process(Process.GetCurrentProcess().Handle, ref bIsWow64) && bIsWow64)
      {
        sb.Append("OS is 32-on-64 mode" + Environment.NewLine);
        UnsafeNativeMethods.GetNativeSystemInfo(ref info);
      }

      if (!bIsWow64)
      {
        UnsafeNativeMethods.GetSystemInfo(ref info);
      }

      string[] wProcessorArchitecture = { "Intel x86", "MIPS", "Alpha", "Power PC", "", "ARM-based Windows CE", "Intel Itanium-based", "Intel 64-bit", "MSIL", "AMD 64-bit", "x86 on Win64" };
      sb.Append("System architecture: ");
      // An architecture code inside the table prints its name, 0xFFFF prints "Unknown", and any
      // other code prints as a number.
      if (info.wProcessorArchitecture >= 0 && info.wProcessorArchitecture < wProcessorArchitecture.Length)
        sb.Append(wProcessorArchitecture[info.wProcessorArchitecture]);
      else if (info.wProcessorArchitecture == 0xFFFF)
        sb.Append("Unknown");
      else
        sb.Append(info.wProcessorArchitecture);

      sb.AppendFormat("{0}{1}", info.dwNumberOfProcessors, Environment.NewLine);

      registryKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\VIDEO");
      if (registryKey != null)
      {
        // Video entries are read from subkeys "0", "1" and so on up to the first missing index, so
        // a gap ends the loop.
        for (int k = 0; ; ++k)
        {
          RegistryKey videoKey = registryKey.OpenSubKey(k.ToString());
          if (videoKey == null)
            break;

          sb.AppendFormat("VideoMode: {0}\r\n  DriverVersion: {1}{2}", videoKey.GetValue("VideoMode"), videoKey.GetValue("DriverVersion"), Environment.NewLine);
          videoKey.Close();
        }

        registryKey.Close();
      }
    }

    sb.Append(Environment.NewLine);

    ulong TotalPhysicalMemory = 0;
    ulong AvailablePageSize = 0;
    if (version.Major >= 5)
    {
      NativeMethods.MEMORYSTATUSEX ms = new NativeMethods.MEMORYSTATUSEX();
      // dwLength must hold the struct size before GlobalMemoryStatusEx is called. If the call
      // fails, both totals stay 0.
      ms.dwLength = (uint)Marshal.SizeOf(ms);
      if (UnsafeNativeMethods.GlobalMemoryStatusEx(ref ms))
      {
        TotalPhysicalMemory = ms.ullTotalPhys;
        AvailablePageSize = ms.ullAvailPageFile;
      }
    }
    else
    {
      NativeMethods.MEMORYSTATUS ms = new NativeMethods.MEMORYSTATUS();
      UnsafeNativeMethods.GlobalMemoryStatus(ref ms);
      TotalPhysicalMemory = ms.dwTotalPhys;
      AvailablePageSize = ms.dwAvailPageFile;
    }

    // Shifting right by 20 converts bytes to MiB, so 8589934592 bytes prints as 8192. The page
    // file figure is the available page file, not its total.
    sb.AppendFormat("Physical Memory: {0}", TotalPhysicalMemory >> 20);
    sb.Append(Environment.NewLine);
    sb.AppendFormat("PageFile: {0}", AvailablePageSize >> 20);
    sb.Append(Environment.NewLine);
  }
  /// <summary>
  /// Writes the instance count for the current process name, the culture's English name, the
  /// process start time and the current time, both times in the invariant culture's date format.
  /// </summary>
  private static void MemoryUsage_ErrorReporting(StringBuilder sb)
  {
    var currproc = Process.GetCurrentProcess();

    int instCount = 0;
    try
    {
      // If counting by process name throws InvalidOperationException or finds none, the MiscUtils
      // fallback is tried. A count that is still 0 prints "No data available.".
      var processes = Process.GetProcessesByName(currproc.ProcessName);
      if(processes != null)
        instCount = processes.Length;
    }
    catch (InvalidOperationException)
    {

    }

    if (instCount == 0)
    {
      try
      {
        var procs = MiscUtils.GetCurrentProcessInstances();
        if (procs != null)
          instCount = procs.Count;
      }
      catch
      {
      }
    }

    sb.Append(Environment.NewLine);
    if (instCount != 0)
      sb.Append("Instance count: " + instCount.ToString());
    else
      sb.Append("Instance count: No data available.");
    sb.Append(Environment.NewLine);

    sb.Append("System language: " + System.Globalization.CultureInfo.CurrentCulture.EnglishName);
    sb.Append(Environment.NewLine);

    sb.Append("Start Time: ");
    try
    {
      sb.Append(currproc.StartTime.ToString(System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat));
    }
    catch (InvalidOperationException)
    {
      sb.Append("No Info (InvalidOperationException)");
    }

    sb.Append(Environment.NewLine);

    sb.Append("Time of error: ");
    sb.Append(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat));
  }
}
