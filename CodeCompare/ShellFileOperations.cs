using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

    /// <summary>
    /// Contains support functions for the .Net Framework. 
    /// </summary>
    internal sealed class ShellFileOperations{

        /// <summary>
        /// Bit values match the Windows shell SHFileOperation flags; the type is ushort because the
        /// native structure field is a WORD.
        /// </summary>
        [Flags, SuppressMessage("Microsoft.Naming", "CA1700:DoNotNameEnumValuesReserved", Justification = "Disable warning(see vc's shlobj.h)")]
        public enum FileOperationFlags : ushort
        {
            FOF_MULTIDESTFILES = 0x0001,

            FOF_CONFIRMMOUSE = 0x0002,

            /// <summary>
            /// Do not show a dialog during the process
            /// </summary>
            FOF_SILENT = 0x0004,

            FOF_RENAMEONCOLLISION = 0x0008,

            /// <summary>
            /// Do not ask the user to confirm selection
            /// </summary>
            FOF_NOCONFIRMATION = 0x0010,

            FOF_WANTMAPPINGHANDLE = 0x0020,

            /// <summary>
            /// Delete the file to the recycle bin.  (Required flag to send a file to the bin
            /// </summary>
            FOF_ALLOWUNDO = 0x0040,

            FOF_FILESONLY = 0x0080,

            /// <summary>
            /// Do not show the names of the files or folders that are being recycled.
            /// </summary>
            FOF_SIMPLEPROGRESS = 0x0100,

            /// <summary>
            /// Surpress errors, if any occur during the process.
            /// </summary>
            FOF_NOERRORUI = 0x0400,

            /// <summary>
            /// Do not ask the user to confirm the creation of a new directory
            /// </summary>
            FOF_NOCONFIRMMKDIR = 0x0200,

            FOF_NOCOPYSECURITYATTRIBS = 0x0800,

            FOF_NORECURSION = 0x1000,

            FOF_NO_CONNECTED_ELEMENTS = 0x2000,

            FOF_WANTNUKEWARNING = 0x4000,

            /// <summary>
            /// It does not delete reparse points in the sub tree of the specified directory. 
            /// If the directory itself is the reparse point, the operation succeeds but no folder is moved to the Recycle Bin. 
            /// If this flag is not set, then the folder and all of its contents are recycled.
            /// </summary>
            FOF_NORECURSEREPARSE = 0x8000,
            /// <summary>
            /// 1556 is 0x0614, which is FOF_SILENT | FOF_NOCONFIRMATION | FOF_NOERRORUI |
            /// FOF_NOCONFIRMMKDIR, so no dialogs appear.
            /// </summary>
            FOF_NO_UI = 1556,
        }

        /// <summary>
        /// Possible FileOperation
        /// </summary>
        public enum FileOperationType : uint
        {
            /// <summary>
            /// Move the object(s)
            /// </summary>
            FO_MOVE = 0x0001,
            /// <summary>
            /// Copy the object(s)
            /// </summary>
            FO_COPY = 0x0002,
            /// <summary>
            /// Delete(or move if you have ALLOWUNDO flag in @fFlags) the object(s)
            /// </summary>
            FO_DELETE = 0x0003,
            /// <summary>
            /// Rename (you don't have to use this flag if you want to rename it. Use Directory.Move or File.Move instead) the object(s)
            /// </summary>
            FO_RENAME = 0x0004

        }

        /// <summary>
        /// Moves a file or directory to the Recycle Bin
        /// </summary>
        /// <param name="fileOrDirectory"></param>
        /// <param name="flags"></param>
        /// <returns>a result of requested operation</returns>
        public static bool DeleteFiles(string fileOrDirectory, ShellFileOperations.FileOperationFlags flags)
        {
            bool bRes = false;
            int operationResult = 0;
            try
            {
                // Without the Windows shell the item goes to the desktop trash instead.
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    operationResult = RecycleBin.Send(fileOrDirectory) ? 0 : 1;
                else if (Is64())
                {
                    ShellFileOperationInfo64 fo64;
                    fo64 = new ShellFileOperationInfo64();
                    fo64.Operation = ShellFileOperations.FileOperationType.FO_DELETE;
                    // SHFileOperation takes a list of paths ending in a double null, so one path
                    // needs two terminators added.
                    fo64.SourcePath = fileOrDirectory + '\0' + '\0';
                    // FOF_ALLOWUNDO is always added, so this call always sends items to the
                    // recycle bin and never deletes them permanently.
                    fo64.Flags = ShellFileOperations.FileOperationFlags.FOF_ALLOWUNDO | flags;
                    operationResult = SHFileOperation64(ref fo64);
                }
                else
                {
                    ShellFileOperationInfo32 fo;
                    fo = new ShellFileOperationInfo32();
                    fo.Operation = ShellFileOperations.FileOperationType.FO_DELETE;
                    fo.SourcePath = fileOrDirectory + '\0' + '\0';
                    fo.Flags = ShellFileOperations.FileOperationFlags.FOF_ALLOWUNDO | flags;
                    operationResult = SHFileOperation(ref fo);
                }
                // Only zero counts as success; any other code returns false.
                bRes = (operationResult == 0); // 0 menas successful operation
            }
            catch { }
            return bRes;
        }
        /// <summary>
        /// Determines if the proccess is allowed to work with pinvoke on windows 32/64bit correctly
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Interoperability", "CA1416:ValidatePlatformCompatibility", Justification = "Disable warning ahout PInvoke and 64 architecture operation system")]
        private static bool Is64()
        {
            // A pointer size of 8 bytes means a 64-bit process, which uses the structure without
            // Pack = 1.
            return IntPtr.Size == 8;
        }

        /// <summary>
        /// pinvoke Struct SHFILEOPSTRUCT for x86 OS
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
        private struct ShellFileOperationInfo32
        {
            /// <summary>
            /// A window handle to the dialog box to display information about the status of the file operation. 
            /// </summary>
            public IntPtr WindowHandle;
            /// <summary>
            /// a value that indicates which operation to perform. 
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public FileOperationType Operation;
            /// <summary>
            /// Path string of the object(s) to be copied, moved(renamed?), or deleted.
            /// </summary>
            public string SourcePath;
            /// <summary>
            /// Path string of the destination file or directory if this lpFile is not NULL.
            /// </summary>
            public string TargetPath;
            /// <summary>
            /// Short combination of operation flags.
            /// </summary>
            public FileOperationFlags Flags;
            /// <summary>
            /// value that receives TRUE if the user aborted any file operations before they were completed or FALSE otherwise.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool Aborted;
            /// < summary>
            /// A value that is used to store status information during a file operation
            /// </summary>
            public IntPtr NameMappings;
            /// <summary>
            /// A progress title, which can be displayed on the progress dialog box. 
            /// </summary>
            public string ProgressTitle;
        }



        /// <summary>
        /// The FileOperation method performs Copy,Move,Rename and Delete operations 
        /// on the shell files.
        /// </summary>
        /// <param name="lpFileOp"></param>
        /// <returns>Returns zero if successful; otherwise nonzero.</returns>
        [SuppressMessage("Microsoft.Interoperability", "CA1416:ValidatePlatformCompatibility", Justification = "Disable warning ahout PInvoke and 64 architecture operation system")]
        [DllImport("shell32.dll", SetLastError = false, CharSet = CharSet.Auto, EntryPoint = "SHFileOperation")]
        private static extern int SHFileOperation(ref ShellFileOperationInfo32 lpFileOp);



        /// <summary>
        /// pinvoke Struct SHFILEOPSTRUCT for x64 and x86 OS
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct ShellFileOperationInfo64
        {
            /// <summary>
            /// A window handle to the dialog box to display information about the status of the file operation. 
            /// </summary>
            public IntPtr WindowHandle;
            /// <summary>
            /// a value that indicates which operation to perform. 
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public FileOperationType Operation;
            /// <summary>
            /// Path string of the object(s) to be copied, moved(renamed?), or deleted.
            /// </summary>
            public string SourcePath;
            /// <summary>
            /// Path string of the destination file or directory if this lpFile is not NULL.
            /// </summary>
            public string TargetPath;
            /// <summary>
            /// Short combination of operation flags.
            /// </summary>
            public FileOperationFlags Flags;
            /// <summary>
            /// value that receives TRUE if the user aborted any file operations before they were completed or FALSE otherwise.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool Aborted;
            /// < summary>
            /// A value that is used to store status information during a file operation
            /// </summary>
            public IntPtr NameMappings;
            /// <summary>
            /// A progress title, which can be displayed on the progress dialog box. 
            /// </summary>
            public string ProgressTitle;
        }



        /// <summary>
        /// The FileOperation method performs Copy,Move,Rename and Delete operations 
        /// on the shell files.
        /// </summary>
        /// <param name="lpFileOp"></param>
        /// <returns>Returns zero if successful; otherwise nonzero.</returns>
        [SuppressMessage("Microsoft.Interoperability", "CA1416:ValidatePlatformCompatibility", Justification = "Disable warning ahout PInvoke and 64 architecture operation system")]
        [DllImport("shell32.dll", SetLastError = false, CharSet = CharSet.Auto, EntryPoint = "SHFileOperation")]
        private static extern int SHFileOperation64(ref ShellFileOperationInfo64 lpFileOp);


    }
