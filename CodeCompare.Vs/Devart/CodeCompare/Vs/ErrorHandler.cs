/*
 * Builds the sectioned text of an error report from inside a Visual Studio host and decides how
 * exceptions are classified. AddErrorReportText handles one section per call and dispatches to a
 * Generate helper that appends a heading made from the shared delimiters, then its lines, to the
 * caller's StringBuilder. Most helpers catch their own failures and write a fallback line, so one
 * failed probe of the IDE, registry or native API does not stop the rest of the report.
 * ErrorHandlerBase holds the delimiters and the overridable rules for suppressing, treating as
 * fatal or showing an exception, most of which rest on CheckMembership's assembly-name test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.CodeCompare;
using Devart.Shell;
using Devart.Shell.Utils;
using EnvDTE;
using Exception=System.Exception;
using System.ComponentModel;
using Devart.Shell.Interfaces;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using Thread=System.Threading.Thread;
using Process=System.Diagnostics.Process;


namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Holds a file path, editor GUID and view name set once by the constructor; the private setters
  /// keep them read-only outside the class.
  /// </summary>
  class FrameInfo
  {
    public FrameInfo(string filePath, Guid editorGuid, string view)
    {
      this.FilePath = filePath;
      this.EditorGuid = editorGuid;
      this.View = view;
    }

    public string FilePath { get; private set; }
    public Guid EditorGuid { get; private set; }
    public string View { get; private set; }
  }

  internal sealed partial class VsErrorHandler : ErrorHandlerBase
  {
    /// <summary>
    /// XORs each input byte with the executing assembly's public key, cycling through the key by
    /// index modulo its length, then decodes the bytes with the system default code page; the
    /// output therefore depends on which key the assembly is signed with, and an empty input gives
    /// an empty string.
    /// </summary>
    static string DecodeString(byte[] bytes)
    {
      var nameBytes = typeof (VsErrorHandler).Assembly.GetName().GetPublicKey();
      var buffer = new byte[bytes.Length];
      for (var i = 0; i < buffer.Length; ++i)
        buffer[i] = (byte)(bytes[i] ^ nameBytes[i % nameBytes.Length]);
      return System.Text.Encoding.Default.GetString(buffer);
    }

    /// <summary>
    /// Appends exactly one section per call; a content type not matched by any branch appends
    /// nothing. The exception section starts at depth 0 so its heading is written once for the
    /// whole inner-exception chain.
    /// </summary>
    public override void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender,
      Exception exception, IProductInfo productInfo)
    {
      if (contentType == ErrorReportInfoType.General)
      {
        GenerateGeneralInfo(text, productInfo);
      }
      else if (contentType == ErrorReportInfoType.Exception)
      {
        GenerateExceptionInfo(text, sender, exception, 0);
      }
      else if (contentType == ErrorReportInfoType.Environment)
      {
        GenerateWindowsInfo(text);
        GenerateProjectsInfo(text);
      }
      else if (contentType == ErrorReportInfoType.Components)
      {
        GenerateLoadedAssembliesInfo(text);
        text.Append(GenerateExtensions());
      }
      else if (contentType == ErrorReportInfoType.System)
        GenerateSystemInfo(text);
      else if (contentType == ErrorReportInfoType.Miscellaneous)
        GenerateMiscInfo(text);
    }

    /// <summary>
    /// Returns a string instead of appending to a builder. The extension manager is reached only by
    /// reflection: its type is resolved by name at run time with throwOnError set, so a missing
    /// assembly throws and lands in the catch, and each installed extension's Header is read for
    /// Name, Version and SystemComponent. A failed cast or call there ends the extension list at
    /// that point, keeping the lines already written. Add-ins are probed in a separate try, so a
    /// failure in one section does not hide the other.
    /// </summary>
    public static string GenerateExtensions()
    {
      var result = new StringBuilder();

      result.AppendFormat("{1} Extensions{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
      try
      {
        object extensionManager = VsUtils.ServiceProvider.GetService(Type.GetType("Microsoft.VisualStudio.ExtensionManager.SVsExtensionManager, Microsoft.VisualStudio.ExtensionManager", true));
        if (extensionManager != null)
        {
          var installedExtensions = extensionManager.GetType().InvokeMember("GetInstalledExtensions",
            BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, extensionManager, null) as System.Collections.IEnumerable;
          if (installedExtensions != null)
            foreach (object item in installedExtensions)
            {
              const BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty;
              var header = item.GetType().InvokeMember("Header", bindingFlags, null, item, null);
              if (header != null)
              {
                var headerType = header.GetType();
                var extName = (string)headerType.InvokeMember("Name", bindingFlags, null, header, null);
                var extVersion = (Version)headerType.InvokeMember("Version", bindingFlags, null, header, null);
                var extIsSystem = (bool)headerType.InvokeMember("SystemComponent", bindingFlags, null, header, null);

                result.AppendFormat("{0} {1}{2}{3}", extName, extVersion, extIsSystem ? " system" : "", Environment.NewLine);
              }
            }
        }
      }
      catch
      {
        result.AppendFormat("Exception while getting extensions.{0}", Environment.NewLine);
      }

      try
      {
        result.AppendFormat("{1} Add-ins{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
        if (VsUtils.DTE == null || VsUtils.DTE.AddIns.Count == 0)
        {
          result.AppendFormat("AddIns not found {0}", Environment.NewLine);
        }
        else
        {
          foreach (AddIn addIn in VsUtils.DTE.AddIns)
            result.AppendFormat("{0} {1}{2}", addIn.Name, addIn.Guid, Environment.NewLine);
        }
      }
      catch
      {
        result.AppendFormat("Exception while getting Addins.{0}", Environment.NewLine);
      }

      return result.ToString();
    }

    /// <summary>
    /// The assembly reported is the one that defines productInfo's concrete type, not necessarily
    /// the one running this handler.
    /// </summary>
    private static void GenerateGeneralInfo(StringBuilder text, IProductInfo productInfo)
    {
      var assembly = productInfo.GetType().Assembly;
      var appName = Application.ProductName;
      var productName = productInfo.GetString(ProductInfoString.ShortDisplayName);
      // TrimStart with an empty array trims white space, so DelimiterTop loses its leading newline
      // but keeps its trailing space; the report therefore opens with the row of '=' rather than a
      // blank line, then " General" and the bottom row.
      text.AppendFormat("{0}General{1}{2}", DelimiterTop.TrimStart(new char[] { }), DelimiterBottom, Environment.NewLine);
      if (!string.IsNullOrEmpty(appName))
        text.Append("Application: " + appName + Environment.NewLine);
      if (!string.IsNullOrEmpty(productName))
        text.Append("Product: " + productName + Environment.NewLine);
      text.Append("Assembly: ");
      text.Append(assembly.FullName);
      text.Append(Environment.NewLine);
      // The location is written without a line break; the optional decoded text below and the
      // newline after it end up on the same line.
      text.Append(assembly.Location);

      // The extra decoded text is appended only when productInfo also implements ILaysenseInfo and
      // its status is anything other than NotDetected.
      var pi = productInfo as ILaysenseInfo;
      if (pi != null)
      {
        if (pi.LaysenseStatus != LaysenseStatus.NotDetected)
        {
          var bytes = new byte[] { 0x2C, 0x04, 0x54, 0x72, 0x6D, 0xE1, 0x6C };
          text.Append(DecodeString(bytes));
        }
      }

      text.Append(Environment.NewLine);
      text.Append("Global cache: ");
      text.Append(assembly.GlobalAssemblyCache.ToString());
      text.Append(Environment.NewLine);
      text.Append("Framework: ");
      text.Append(Environment.Version);
    }

    /// <summary>
    /// Recurses once per InnerException until it reaches null; depth only decides whether the
    /// section heading is written, so a chain of three exceptions yields one heading and three
    /// blocks.
    /// </summary>
    private static void GenerateExceptionInfo(StringBuilder text, object sender, Exception exception, int depth)
    {
      if (exception == null)
        return;
      if (depth == 0)
        text.AppendFormat("{0}{1}Exception Information{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);

      text.Append(Environment.NewLine);
      text.Append("Message: ");
      text.Append(exception.Message);
      text.Append(Environment.NewLine);
      text.Append("Source: ");
      text.Append(exception.Source);
      text.Append(Environment.NewLine);
      text.Append("TargetSite: ");
      text.Append(exception.TargetSite);
      text.Append(Environment.NewLine);
      text.Append("HelpLink: ");
      text.Append(exception.HelpLink);
      text.Append(Environment.NewLine);
      text.Append("Type: ");
      text.Append(exception.GetType().ToString());
      text.Append(Environment.NewLine);

      var excStack = exception.StackTrace;
      if (!string.IsNullOrEmpty(excStack))
      {
        // The trace text has two substrings rewritten before it goes into the report; a null or
        // empty trace is left as is and an empty Stack entry is written.
        excStack = excStack.Replace("DevExpress", "Controls");
        excStack = excStack.Replace("Xtra", "");
      }

      text.Append("Stack:");
      text.Append(Environment.NewLine);
      text.Append(excStack);
      text.Append(Environment.NewLine);

      GenerateExceptionInfo(text, sender, exception.InnerException, depth + 1);
    }

    /// <summary>
    /// Compare panes are listed one per line, each followed by its child frames; folder compare
    /// panes give one fixed line; every other frame is grouped under the key from
    /// GetFrameInformation and counted, so three frames sharing key K produce "K - 3 file(s)".
    /// </summary>
    private static void GenerateWindowsInfo(StringBuilder text)
    {
      text.AppendFormat("{1} Window Information{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);

      var frames = new Dictionary<string, int>();

      try
      {
        foreach (var frame in VsDocumentUtils.GetAllFrames())
        {
          string windowsInfo = null;

          object frameWindowPane;
          frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out frameWindowPane);

          var compareWindow = frameWindowPane as VsFileCompareWindowPane;
          if (compareWindow != null)
          {
            // The flag turns true after the first child is written, so ", " appears only between
            // entries, never before the first.
            bool first = false;
            windowsInfo = "Code Comparison: ";
            foreach (var compareFrame in compareWindow.GetChildFrames())
            {
              if (first)
                windowsInfo += ", ";
              windowsInfo += GetFrameInformation(compareFrame);
              first = true;
            }
          }

          var folderWindow = frameWindowPane as VsFolderCompareWindowPane;
          if (folderWindow != null)
          {
            windowsInfo = "Folder Comparison";
          }

          // The continue keeps compare windows out of the grouped counts below.
          if (windowsInfo != null)
          {
            text.AppendLine(windowsInfo);
            continue;
          }

          string key = GetFrameInformation(frame);
          if (frames.ContainsKey(key))
            frames[key]++;
          else
            frames.Add(key, 1);
        }

        // Breaks go between grouped entries only, so the section ends without a trailing newline
        // after the last one.
        var newLine = false;
        foreach (var frameInfo in frames)
        {
          if (newLine)
            text.AppendLine();
          text.AppendFormat("{0} - {1} file(s)", frameInfo.Key, frameInfo.Value);
          newLine = true;
        }
      }
      catch
      {
        text.Append("Error while getting information about opened documents");
      }
    }

    /// <summary>
    /// Builds the grouping key from the extension of the frame caption plus the language service
    /// name and GUID; any exception along the way leaves the result as "Unknown".
    /// </summary>
    private static string GetFrameInformation(IVsWindowFrame frame)
    {
      const string unknown = "Unknown";
      string frameInfo = unknown;
      try
      {
        object documentPath;
        frame.GetProperty((int)__VSFPROPID.VSFPROPID_Caption, out documentPath);
        var languageGuid = VsLanguageServiceUtils.GetLanguageServiceGuidByFrame(frame);
        frameInfo = string.Format("{0} ( {1} {2})",
          GetExtension(documentPath as string), VsLanguageServiceUtils.GetLanguageServiceName(languageGuid), languageGuid.ToString());
      }
      catch
      {
      }
      return frameInfo;
    }

    /// <summary>
    /// Takes everything from the last dot inclusive, so "Form1.Designer.cs" gives ".cs"; a null
    /// value or one with no dot gives "Unknown".
    /// </summary>
    private static string GetExtension(string file)
    {
      if (file != null)
      {
        var pos = file.LastIndexOf(".");
        if (pos >= 0)
          return file.Substring(pos);
      }
      return "Unknown";
    }

    /// <summary>
    /// Writes one line per project in the solution with its extension pattern, project type name
    /// and file count, or a single message when the solution service or the project list cannot be
    /// read.
    /// </summary>
    private static void GenerateProjectsInfo(StringBuilder text)
    {
      text.AppendFormat("{1} Project Information{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);

      IVsSolution2 solution = null;
      try
      {
        solution = VsUtils.ServiceProvider.GetService(typeof(SVsSolution)) as IVsSolution2;
      }
      catch
      {
      }
      if (solution == null)
      {
        text.AppendLine("Solution service cannot be obtained.");
        return;
      }

      string[] fileNames = null;
      try
      {
        uint actual;
        // The first call passes a zero size and a null array only to learn the number of project
        // files in actual; the array is then sized from it and filled by the second call.
        solution.GetProjectFilesInSolution(0, 0, null, out actual);
        fileNames = new string[actual];
        solution.GetProjectFilesInSolution(0, actual, fileNames, out actual);
      }
      catch
      {
        text.AppendFormat("Can't get project files.");
        return;
      }

      bool first = true;
      foreach (string fileName in fileNames)
      {
        if (String.IsNullOrWhiteSpace(fileName))
          continue;

        object typeName;
        string extension;
        string projRef;
        int countFiles = 0;
        try
        {
          // A project file "App.csproj" yields the pattern "*.csproj".
          extension = "*" + Path.GetExtension(fileName);

          IVsHierarchy hierarchy;
          solution.GetProjectOfUniqueName(fileName, out hierarchy);
          // The type name is obtained through the project's reference string, so the hierarchy
          // must be found first and then its projref.
          solution.GetProjrefOfProject(hierarchy, out projRef);
          solution.GetProjectInfoOfProjref(projRef, (int)__VSHPROPID.VSHPROPID_TypeName, out typeName);

          object project;
          // The root item's automation object is used for counting only when it is an EnvDTE
          // Project with items; otherwise the project is reported with 0 files.
          hierarchy.GetProperty((uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_ExtObject, out project);
          var dteProject = project as Project;
          if (dteProject != null && dteProject.ProjectItems != null)
          {
            countFiles = (int)CountProjectFiles(dteProject.ProjectItems);
          }

          // In some cases info about typeName can be null or empty
          if (String.IsNullOrWhiteSpace(typeName.ToString()))
            typeName = "Unknown";
        }
        catch
        {
          // One failing project writes an error line and the loop moves on, so the remaining
          // projects are still listed.
          text.AppendFormat("Error while getting project information.{0}", Environment.NewLine);
          continue;
        }

        if (first)
          first = false;
        else
          text.AppendLine();

        // For example "*.csproj, T, 12 files", where T is the type name read above or "Unknown".
        text.AppendFormat("{0}, {1}, {2} files", extension, typeName, countFiles);
      }
    }

    /// <summary>
    /// Items that have children are treated as containers: only their children are counted,
    /// recursively, and their own FileCount is not added. A leaf whose Kind is not a GUID is
    /// skipped, as is a physical folder; every other leaf adds its FileCount, so a folder holding
    /// two single-file items contributes 2.
    /// </summary>
    private static int CountProjectFiles(ProjectItems projectItems)
    {
      var countFiles = 0;
      foreach (ProjectItem projectItem in projectItems)
      {
        if (projectItem.ProjectItems.Count > 0)
        {
          countFiles += CountProjectFiles(projectItem.ProjectItems);
          continue;
        }

        Guid guid;
        var isType = Guid.TryParse(projectItem.Kind, out guid);
        if (!isType) continue;
        if (guid != VSConstants.GUID_ItemType_PhysicalFolder)
          countFiles += projectItem.FileCount;
      }

      return countFiles;
    }

    private static void GenerateLoadedAssembliesInfo(StringBuilder text)
    {
      text.AppendFormat("{1}Loaded Assemblies{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
      var assemblies = AppDomain.CurrentDomain.GetAssemblies();

      foreach (var assembly in assemblies)
      {
        var assemblyName = assembly.GetName();
        text.AppendFormat("{0} {1} {2} {3}", assemblyName.FullName, assemblyName.Version, (assemblyName.CodeBase ?? string.Empty).Replace(@"file:///", string.Empty), Environment.NewLine);
      }
    }

    /// <summary>
    /// Appends hardware data first, then the OS product name from the registry with its bitness,
    /// the OS version, and on major version 6 or later the UAC setting and the token elevation
    /// level.
    /// </summary>
    private static void GenerateSystemInfo(StringBuilder text)
    {
      text.AppendFormat("{1}System Information{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);

      GenerateHardwareInfo(text);

      text.Append(Environment.NewLine);
      var regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
      if (regKey != null)
      {
        text.Append("Operating System Name: " + regKey.GetValue("ProductName") + " " + GetOsBit() + Environment.NewLine);
        regKey.Close();
      }
      text.Append("Operating System Version: " + Environment.OSVersion + Environment.NewLine);

      if (Environment.OSVersion.Version.Major >= 6)
      {
        string uacStatus = "Disabled/Unknown";

        regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System");
        if (regKey != null)
        {
          // A value of "0" gives Disabled, "1" gives Enabled and any other value Unknown; a
          // missing key or value leaves "Disabled/Unknown".
          var envValue = regKey.GetValue("EnableLUA");
          if (envValue != null)
          {
            if (envValue.ToString() == "0")
              uacStatus = "Disabled";
            else if (envValue.ToString() == "1")
              uacStatus = "Enabled";
            else
              uacStatus = "Unknown";
          }
          regKey.Close();
        }
        text.Append("UAC: " + uacStatus + Environment.NewLine);

        GenerateElevationInfo(text);
      }

    }

    private static string GetOsBit()
    {
      if (Environment.Is64BitOperatingSystem)
        return "64-bit";
      else
        return "32-bit";
    }

    /// <summary>
    /// Reads the elevation type of the current process token. A zero process handle is turned into
    /// an InvalidOperationException so it reaches the same fallback message as a real one.
    /// </summary>
    private static void GenerateElevationInfo(StringBuilder text)
    {
      IntPtr processTokenHandle = IntPtr.Zero;
      Process currentProcess = Process.GetCurrentProcess();

      IntPtr processHandle = IntPtr.Zero;
      try
      {
        processHandle = currentProcess.Handle;
        if (processHandle == IntPtr.Zero)
          throw new InvalidOperationException("Handle is empty");
      }
      catch (NotSupportedException ex)
      {
        text.AppendFormat("Cannot get process handle: '{0}'{1}", ex.Message, Environment.NewLine);
        return;
      }
      catch (InvalidOperationException ex)
      {
        text.AppendFormat("Cannot get process handle: '{0}'{1}", ex.Message, Environment.NewLine);
        return;
      }

      if (!UnsafeNativeMethods.OpenProcessToken(processHandle,
        (uint)NativeMethods.TOKEN_ACCESS_LEVELS.TOKEN_QUERY, out processTokenHandle))
      {
        text.AppendLine("Cannot get token");
        return;
      }
      var elevationType = NativeMethods.TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault;
      // The buffer is four bytes because the elevation type is read back as one 32-bit value.
      uint dwSize =
          (uint)Marshal.SizeOf(typeof(System.Int32));
      uint dwReturnLength = 0;
      IntPtr pTypeBuffer = Marshal.AllocHGlobal((int)dwSize);
      try
      {
        // A call that succeeds but reports a length other than four bytes is treated as a failure
        // too.
        if (!UnsafeNativeMethods.GetTokenInformation(processTokenHandle,
            NativeMethods.TOKEN_INFORMATION_CLASS.TokenElevationType,
            pTypeBuffer, dwSize, out dwReturnLength)
            || dwSize != dwReturnLength)
        {
          text.AppendLine("Cannot get token info");
          return;
        }
        elevationType = (NativeMethods.TOKEN_ELEVATION_TYPE)Marshal.ReadInt32(pTypeBuffer);
      }
      finally
      {
        // The unmanaged buffer is freed on every path, including the early return after a failed
        // call.
        Marshal.FreeHGlobal(pTypeBuffer);
      }

      // Full and Limited map to their names; any other value, including the default type, is
      // reported as "Default".
      var value = "Default";
      if (elevationType == NativeMethods.TOKEN_ELEVATION_TYPE.TokenElevationTypeFull)
        value = "Full";
      else if (elevationType == NativeMethods.TOKEN_ELEVATION_TYPE.TokenElevationTypeLimited)
        value = "Limited";

      text.AppendLine("Elevation Level: " + value);
    }

    private static void GenerateHardwareInfo(StringBuilder text)
    {
      Version version = Environment.OSVersion.Version;
      var sysinfo = new NativeMethods.SYSTEMINFO();
      // The flag starts true only on Windows 5.1 or later, where the process is then queried; the
      // query overwrites it, and a process running under WOW64 gets native system info so the
      // architecture reflects the OS rather than the 32-bit process.
      var isWow64 = version.Major > 5 || (version.Major == 5 && version.Minor >= 1);
      if (isWow64 && UnsafeNativeMethods.IsWow64Process(System.Diagnostics.Process.GetCurrentProcess().Handle, ref isWow64))
      {
        if (isWow64)
        {
          text.Append("Wow64 detected." + Environment.NewLine);
          UnsafeNativeMethods.GetNativeSystemInfo(ref sysinfo);
        }
      }
      if (!isWow64)
        UnsafeNativeMethods.GetSystemInfo(ref sysinfo);

      // The architecture code is an index into this table, so 0 prints "intel" and 9 prints
      // "amd64"; 0xffff prints "unknown" and any other out-of-range code is printed as a number.
      string[] processorArchitecture = { "intel", "mips", "alpha", "ppc", "shx", "arm", "ia64", "alpha64", "msil", "amd64", "ia32_on_win64" };

      text.Append("Processor architecture: ");
      if (sysinfo.wProcessorArchitecture >= 0 &&
          sysinfo.wProcessorArchitecture < processorArchitecture.Length)
        text.Append(processorArchitecture[sysinfo.wProcessorArchitecture]);
      else if (sysinfo.wProcessorArchitecture == 0xffff) // PROCESSOR_ARCHITECTURE_UNKNOWN
        text.Append("unknown");
      else
        text.Append(sysinfo.wProcessorArchitecture);

      // The newline argument is used twice, closing the architecture line and then ending the
      // processor count line.
      text.AppendFormat("{1}Processor quantity: {0}{1}", sysinfo.dwNumberOfProcessors, Environment.NewLine);

      var regKeyForCodename =
        Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor");
      if (regKeyForCodename != null)
      {
        // Processor subkeys are read as "0", "1", "2" and so on until the first missing number,
        // which ends the loop.
        int i = 0;
        while (true)
        {
          var regKey = regKeyForCodename.OpenSubKey(i.ToString());
          if (regKey == null)
            break;

          text.AppendFormat("{0}  {1}{2}", regKey.GetValue("ProcessorNameString"), regKey.GetValue("Identifier"), Environment.NewLine);
          regKey.Close();
          i++;
        }
        regKeyForCodename.Close();
      }

      text.Append(Environment.NewLine);

      ulong physicalMemory = 0, virtualMemory = 0;

      // Version 5 and later use the extended memory status call; older versions fall back to the
      // legacy structure.
      if (version.Major >= 5)
      {
        var lpBuffer = new NativeMethods.MEMORYSTATUSEX();
        // The extended call expects dwLength to hold the structure size before it is made.
        lpBuffer.dwLength = (uint)Marshal.SizeOf<NativeMethods.MEMORYSTATUSEX>(lpBuffer);
        if (UnsafeNativeMethods.GlobalMemoryStatusEx(ref lpBuffer))
        {
          physicalMemory = lpBuffer.ullTotalPhys;
          virtualMemory = lpBuffer.ullAvailPageFile;
        }
      }
      else
      {
        var lpBuffer = new NativeMethods.MEMORYSTATUS();
        UnsafeNativeMethods.GlobalMemoryStatus(ref lpBuffer);
        physicalMemory = lpBuffer.dwTotalPhys;
        virtualMemory = lpBuffer.dwAvailPageFile;
      }

      // Shifting right by 20 turns bytes into megabytes, so 8589934592 bytes prints as 8192Mb.
      text.AppendFormat("Total physical memory: {0}Mb", physicalMemory >> 20);
      text.Append(Environment.NewLine);
      text.AppendFormat("Available virtual memory: {0}Mb", virtualMemory >> 20);
      text.Append(Environment.NewLine);
    }

    /// <summary>
    /// Counts processes sharing this process's name, falling back to the MiscUtils instance list
    /// when that gives zero and printing "Unknown" if both give zero; both timestamps use the
    /// invariant culture's date format, so report text does not depend on the user's locale.
    /// </summary>
    private static void GenerateMiscInfo(StringBuilder text)
    {
      var process = Process.GetCurrentProcess();
      var instances = 0;
      try
      {
        var instancesArray = Process.GetProcessesByName(process.ProcessName);
        if (instancesArray != null)
          instances = instancesArray.Length;
      }
      catch (InvalidOperationException) { } //Skip if assembly is running under windows service

      if (instances == 0)
      {
        try
        {
          var list = MiscUtils.GetCurrentProcessInstances();
          if (list != null) instances = list.Count;
        }
        catch
        {
        }
      }

      text.Append(Environment.NewLine);

      if (instances != 0)
        text.Append("Instances: " + instances);
      else
        text.Append("Instances: Unknown");

      text.Append(Environment.NewLine);
      text.Append("Culture: " + System.Globalization.CultureInfo.CurrentCulture.EnglishName);

      text.Append(Environment.NewLine);
      text.Append("Process started at ");
      try
      {
        text.Append(process.StartTime.ToString(System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat));
      }
      catch (InvalidOperationException)
      {
        text.Append("[forbidden]");
      } //Skip if assembly is running under windows service

      text.Append(Environment.NewLine);
      text.Append("Report created at ");
      text.Append(DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat));
    }
  }

  /// <summary>
  /// Implements a common mechanism for reporting an application error.
  /// </summary>
  public abstract class ErrorHandlerBase
  {

    /// <summary>
    /// A newline followed by a row of 25 '=' characters.
    /// </summary>
    protected static readonly string DelimiterBottom = Environment.NewLine + "".PadRight(25, '=');
    /// <summary>
    /// Adds a newline and one space after the row, so a heading written between DelimiterTop and
    /// DelimiterBottom sits on its own line, framed by two rows of '='.
    /// </summary>
    protected static readonly string DelimiterTop = DelimiterBottom + Environment.NewLine + " ";

    #region Assembly name and type parsing and checking

    /// <summary>
    /// Tests whether an object belongs to assemblies whose full name starts with assemblyName, or
    /// with the built-in prefix when it is null. A Type is tested directly; an exception walks its
    /// inner chain and, for each level, checks the TargetSite's reflected type and then every stack
    /// frame's declaring type, returning true on the first match; any other object is tested
    /// through its runtime type. Null objects, including a null declaring type, give false.
    /// </summary>
    protected static bool CheckMembership(string assemblyName, object obj)
    {
      if (obj == null)
        return false;

      if (obj is Type)
      {
        return ((Type)obj).Assembly.FullName.StartsWith(assemblyName ?? "Devart.");
      }

      var exception = obj as Exception;
      if (exception != null)
      {
        for (Exception e = exception; e != null; e = e.InnerException)
        {
          if (e.TargetSite != null && CheckMembership(assemblyName, e.TargetSite.ReflectedType))
            return true;

          StackTrace trace = new StackTrace(e);
          for (int i = 0; i < trace.FrameCount; i++)
          {
            MethodBase method = trace.GetFrame(i).GetMethod();
            if (method != null && CheckMembership(assemblyName, method.DeclaringType))
              return true;
          }
        }

        return false;
      }

      return CheckMembership(assemblyName, obj.GetType());
    }


    #endregion

    #region GetErrorMessage()
    /// <summary>
    /// Treats a Compare result of 0 on the two public keys as a match between the control's
    /// assembly and this handler's assembly.
    /// </summary>
    public virtual bool ShouldTrackMessages(System.Windows.Forms.Control control)
    {
      return MiscUtils.Compare(
        control.GetType().Assembly.GetName().GetPublicKey(),
        this.GetType().Assembly.GetName().GetPublicKey()
      ) == 0;
    }

    /// <summary>
    /// Only abort-type exceptions are suppressed; the sender is not consulted.
    /// </summary>
    public virtual bool ShouldSuppressException(object sender, Exception ex)
    {
      if (ex is OperationAbortedException || ex is ThreadAbortException)
        return true;
      return false;
    }

    /// <summary>
    /// The is tests mean subclasses of these two types are also treated as fatal.
    /// </summary>
    public virtual bool IsFatalException(object sender, Exception ex)
    {
      return ex is StackOverflowException || ex is OutOfMemoryException;
    }
    #endregion

    public virtual string GetCustomMessage(Exception e)
    {
      return null;
    }

    public virtual bool IsMessageException(object sender, Exception ex)
    {
      // Since && binds tighter than ||, an IOException counts here only when it is not a
      // FileLoadException.
      if (ex is MessageException || ex is UnauthorizedAccessException ||
          ex is IOException && !(ex is FileLoadException) || ex is Win32Exception ||
          ex is NotSupportedException || ex is DllNotFoundException ||
          ex is InvalidPrinterException || ex is AccessViolationException)
      {
        return true;
      }
      return false;
    }

    public virtual bool ShouldShowMessageException(object sender, Exception ex)
    {
      // A MessageException is always shown; any other exception only when the sender or the
      // exception passes CheckMembership with the default prefix.
      return
        ex is MessageException ||
          CheckMembership(null, sender) ||
          CheckMembership(null, ex);
    }

    public abstract void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender, Exception ex, IProductInfo productInfo);

    /// <summary>
    /// Returns a productInfo object if the error came from any components or the product.
    /// </summary>
    public virtual IProductInfo GetProductInfo(object sender, Exception ex)
    {
      if (!CheckMembership(null, sender) && !CheckMembership(null, ex))
        return null;

      return GlobalServices.ProductInfo;
    }
  }

    /// <summary>
    /// Wraps a raw window handle as an IWin32Window so it can be passed to WinForms calls that take
    /// one.
    /// </summary>
    public class Win32Window : IWin32Window
    {
        private IntPtr windowHandle;

        public Win32Window(IntPtr windowHandle)
        {
            this.windowHandle = windowHandle;
        }

        public IntPtr Handle
        {
            get { return windowHandle; }
        }
    }

}
