/*
 * Wraps the Windows shell SHFileOperation call to send paths to the Recycle Bin, delete them
 * permanently, or copy and move them. Each public helper picks a flag set and forwards to one of
 * three builders, the two Send overloads and deleteFile. Each builder fills an SHFILEOPSTRUCT with
 * a double-null-terminated source list and calls the shell. Copy fills and calls the struct
 * itself. The bool-returning methods map a zero return code to true and any exception to false,
 * while Copy returns the raw shell code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace flickrLightning.Tools
{
    class FileOperationAPIWrapper
    {
        /// <summary>
        /// Field order, field types and the Unicode charset must mirror the native structure,
        /// because it is passed by reference and shell32 reads it field by field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public FileFuncFlags wFunc;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pFrom;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pTo;
            public FILEOP_FLAGS fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszProgressTitle;
        }

        /// <summary>
        /// Backed by ushort to match the native 16-bit flag field; values combine with bitwise OR.
        /// </summary>
        [Flags]
        public enum FILEOP_FLAGS : ushort
        {
            FOF_MULTIDESTFILES = 0x1,
            FOF_CONFIRMMOUSE = 0x2,
            FOF_SILENT = 0x4,  // don't create progress/report
            FOF_RENAMEONCOLLISION = 0x8,
            FOF_NOCONFIRMATION = 0x10,  // Don't prompt the user.
            FOF_WANTMAPPINGHANDLE = 0x20,
            FOF_ALLOWUNDO = 0x40,
            FOF_FILESONLY = 0x80,  // on *.*, do only files
            FOF_SIMPLEPROGRESS = 0x100,
            FOF_NOCONFIRMMKDIR = 0x200,  // don't confirm making any needed dirs
            FOF_NOERRORUI = 0x400,  // don't put up error UI
            FOF_NOCOPYSECURITYATTRIBS = 0x800,  // don't copy NT file Security Attributes
            FOF_NORECURSION = 0x1000,  // don't recurse into directories.
            FOF_NO_CONNECTED_ELEMENTS = 0x2000,  // don't operate on connected elements.
            FOF_WANTNUKEWARNING = 0x4000,  // during delete operation, warn if nuking instead of recycling (partially overrides FOF_NOCONFIRMATION)
            FOF_NORECURSEREPARSE = 0x8000  // don't operate on directories which are reparse points
        }

        /// <summary>
        /// Operation codes stored in wFunc, marshalled as a 32-bit unsigned value.
        /// </summary>
        public enum FileFuncFlags : uint
        {
            FO_MOVE = 0x1,
            FO_COPY = 0x2,
            FO_DELETE = 0x3,
            FO_RENAME = 0x4,
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp);

        /// <summary>
        /// The shell reads pFrom and pTo as lists of paths, each ended by a null char, with one
        /// more null closing the list, so a single path gets two appended.
        /// </summary>
        const string FILE_SPLITER = "\0";

        public static bool Send(string path, FILEOP_FLAGS flags)
        {
            try
            {
                // FOF_ALLOWUNDO is always OR-ed in, so the delete goes to the Recycle Bin where
                // the shell allows it; caller flags can only add to it.
                SHFILEOPSTRUCT sf = new SHFILEOPSTRUCT()
                {
                    wFunc = FileFuncFlags.FO_DELETE,
                    pFrom = path + FILE_SPLITER + FILE_SPLITER,
                    fFlags = FILEOP_FLAGS.FOF_ALLOWUNDO | flags,
                    pTo = null
                };

                // SHFileOperation reports failure through its return value, not exceptions, so the
                // catch below only sees marshalling errors and the return value tells whether the
                // shell did the work.
                int retCode = SHFileOperation(ref sf);
                int lastErrorCode = Marshal.GetLastWin32Error();
                string errorMessage = new Win32Exception(Marshal.GetLastWin32Error()).Message;

                Trace.WriteLine("SHFileOperation retcode=" + lastErrorCode + " error message=" + errorMessage);

                // Only a zero return code counts as success; the traced message does not affect
                // the result.
                return retCode == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool Send(IEnumerable<string> sourceFiles, FILEOP_FLAGS flags)
        {
            try
            {
                SHFILEOPSTRUCT sf = new SHFILEOPSTRUCT()
                {
                    wFunc = FileFuncFlags.FO_DELETE,
                    pFrom = "",
                    fFlags = FILEOP_FLAGS.FOF_ALLOWUNDO | flags
                };
                foreach (string source in sourceFiles)
                {
                    // Each path gets its own terminator: ["a","b"] builds "a\0b\0", and the extra
                    // null below makes "a\0b\0\0". An empty sequence leaves pFrom as a single
                    // null.
                    sf.pFrom = sf.pFrom + source + FILE_SPLITER;
                }

                sf.pFrom = sf.pFrom + FILE_SPLITER;
       
                int retCode = SHFileOperation(ref sf);

                return retCode == 0;
            }
            catch (Exception)
            {
                return false;
            }            
        }

        /// <summary>
        /// Recycles without prompting, but FOF_WANTNUKEWARNING still lets the shell warn when the
        /// item would be erased instead of recycled.
        /// </summary>
        public static bool Send(string path)
        {
            return Send(path, FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_WANTNUKEWARNING);
        }

        /// <summary>
        /// Leaves out FOF_NOCONFIRMATION, so the shell may ask the user before deleting, while
        /// error dialogs stay suppressed.
        /// </summary>
        public static bool MoveToRecycleBinWithConfirmation(string path) {
            return Send(path, FILEOP_FLAGS.FOF_SIMPLEPROGRESS | FILEOP_FLAGS.FOF_NOERRORUI | FILEOP_FLAGS.FOF_WANTNUKEWARNING);
        }

        public static bool MoveToRecycleBin(string path)
        {
            return Send(path, FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_SIMPLEPROGRESS | FILEOP_FLAGS.FOF_NOERRORUI | FILEOP_FLAGS.FOF_WANTNUKEWARNING);
        }

        public static bool MoveMultiFilesToRecycleBin(IEnumerable<string> sourceFiles)
        {
            return Send(sourceFiles, FILEOP_FLAGS.FOF_MULTIDESTFILES | FILEOP_FLAGS.FOF_SIMPLEPROGRESS | FILEOP_FLAGS.FOF_WANTNUKEWARNING);
        }

        /// <summary>
        /// Unlike Send, this does not add FOF_ALLOWUNDO, so only the given flags apply and the
        /// delete does not go to the Recycle Bin.
        /// </summary>
        static bool deleteFile(string path, FILEOP_FLAGS flags)
        {
            try
            {
                SHFILEOPSTRUCT sf = new SHFILEOPSTRUCT()
                {
                    wFunc = FileFuncFlags.FO_DELETE,
                    pFrom = path + FILE_SPLITER + FILE_SPLITER,
                    fFlags = flags
                };

                return SHFileOperation(ref sf) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DeleteCompletelySilent(string path)
        {
            // Suppresses progress, prompts and error UI, so a failure shows only as a false
            // return.
            return deleteFile(path, FILEOP_FLAGS.FOF_SILENT | FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_NOERRORUI);
        }

        // sourceFiles : Requires the full path, multiple path need Requires '\0' spliter
        // targetFiles : full path
        public static int Copy(string sourceFiles, string targetFiles, bool deleteSourceFile) {
            // There is no try/catch here, so marshalling exceptions reach the caller; the result
            // is the shell's raw code, with 0 meaning success.
            SHFILEOPSTRUCT fileop = new SHFILEOPSTRUCT();

            // A true deleteSourceFile turns the copy into a move, and the progress title changes
            // with it.
            if (deleteSourceFile)
            {
                fileop.wFunc = FileFuncFlags.FO_MOVE;
                fileop.lpszProgressTitle = "移动文件";
            }
            else
            {
                fileop.wFunc = FileFuncFlags.FO_COPY;
                fileop.lpszProgressTitle = "复制文件";
            }
            // sourceFiles may already hold several paths split by single nulls; the two appended
            // nulls end the list.
            fileop.pFrom = sourceFiles + FILE_SPLITER + FILE_SPLITER;
            fileop.pTo = targetFiles + FILE_SPLITER + FILE_SPLITER;
            fileop.fFlags = FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_ALLOWUNDO | FILEOP_FLAGS.FOF_SIMPLEPROGRESS;

            return SHFileOperation(ref fileop);
        }
    }
}
