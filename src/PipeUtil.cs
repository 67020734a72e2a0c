using Agilent.SA.SystemInternal;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Agilent.SA.Glacier
{
    /// <summary>
    /// Static helpers around kernel32 pipe calls. Handles are passed as Int32, and INVALID_PIPE
    /// (-1) equals the INVALID_HANDLE_VALUE that CreateFile and CreateNamedPipe return on failure,
    /// so callers can test open results against it.
    /// </summary>
    public class PipeUtil
    {
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        private const uint FILE_FLAG_NO_BUFFERING = 0x20000000;
        private const uint FILE_FLAG_WRITE_THROUGH = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;

        private const uint PIPE_ACCESS_INBOUND = 0x00000001;
        private const uint PIPE_ACCESS_OUTBOUND = 0x00000002;
        private const uint PIPE_ACCESS_DUPLEX = 0x00000003;
        private const uint PIPE_READMODE_MESSAGE = 0x00000002;
        private const uint PIPE_TYPE_MESSAGE = 0x00000004;
        private const uint PIPE_WAIT = 0x00000000;
        private const uint PIPE_NOWAIT = 0x00000001;

        private const int INVALID_HANDLE_VALUE = -1;
        public const int INVALID_PIPE = (-1);
        private const int ERROR_BROKEN_PIPE = 109;
        private const int ERROR_MORE_DATA = 234;

        [DllImport("kernel32", EntryPoint = "GetLastError")]
        private static extern Int32 GetLastError();
        [DllImport("kernel32", EntryPoint = "CreateNamedPipeA")]
        private static extern Int32 CreateNamedPipe(
         String lpName,              // pipe name 
         uint dwOpenMode,            // pipe open mode 
         uint dwPipeMode,            // pipe-specific modes 
         int nMaxInstances,          // maximum number of instances 
         int nOutBufferSize,         // output buffer size 
         int nInBufferSize,          // input buffer size 
         int nDefaultTimeOut,        // time-out interval 
         int lpSecurityAttributes    // SD 
         );

        [DllImport("kernel32", EntryPoint = "CreateFileA")]
        private static extern Int32 CreateFile(
            String lpFileName,          // file name
            uint dwDesiredAccess,       // access mode
            uint dwShareMode,           // share mode
            int lpSecurityAttributes,   // SD
            uint dwCreationDisposition, // how to create
            uint dwFlagsAndAttributes,  // file attributes
            int hTemplateFile           // handle to template file
            );

        [DllImport("kernel32", EntryPoint = "WriteFile")]
        private static extern Int32 WriteFile(
            Int32 hFile,                    // handle to file
            byte[] lpBuffer,                // data buffer
            Int32 nNumberOfBytesToWrite,    // number of bytes to write
            out Int32 lpNumberOfBytesWritten, // number of bytes written
            IntPtr lpOverlapped             // overlapped buffer
            );

        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        private static extern Int32 ReadFile(
            Int32 hFile,                    // handle to file
            [Out] byte[] lpBuffer,                // data buffer
            Int32 nNumberOfBytesToRead,     // number of bytes to read
            out Int32 lpNumberOfBytesRead,  // number of bytes read
            IntPtr lpOverlapped             // overlapped buffer
            );

        [DllImport("kernel32", EntryPoint = "FlushFileBuffers")]
        private static extern Int32 FlushFileBuffers(
            Int32 hFile
            );

        [DllImport("kernel32", EntryPoint = "CloseHandle")]
        private static extern Int32 CloseHandle(
            Int32 hObject
            );

        private PipeUtil()
        {
        }

        /// <summary>
        /// Opens the client end of a pipe that must already exist. The "A" entry point takes an
        /// ANSI name. Returns INVALID_PIPE when the pipe is absent or busy.
        /// </summary>
        static public int OpenWritePipe(string szPipeName)
        {
            return PipeUtil.CreateFile(szPipeName,			// Named pipe name
                PipeUtil.GENERIC_WRITE,						// Write access
                0,											// No sharing
                0,											// Default security attributes
                PipeUtil.OPEN_EXISTING,						// Opens existing pipe
                PipeUtil.FILE_ATTRIBUTE_NORMAL,				// Default attributes
                0);											// No template file
        }

        static public void CloseWritePipe(int hPipe)
        {
            if (hPipe == INVALID_PIPE)
                return;

            // Flushing first waits until the reader has taken the written data, so closing the
            // handle does not drop it.
            FlushFileBuffers(hPipe);
            CloseHandle(hPipe);
        }

        /// <summary>
        /// Each char becomes its 2 bytes in machine order, e.g. "AB" gives 41 00 42 00 on
        /// little-endian Windows. An empty string yields an empty array.
        /// </summary>
        static private byte[] BytesString(string sVal)
        {
            byte[] bytes = null;
            int nIndex = 0;

            for (int i = 0; i < sVal.Length; ++i)
            {
                // convert the 2 byte unicode char to bytes
                byte[] byteChar = System.BitConverter.GetBytes(sVal[i]);
                if (bytes == null)
                    bytes = new byte[byteChar.Length * sVal.Length];

                byteChar.CopyTo(bytes, nIndex);
                nIndex += byteChar.Length;
            }
            return bytes ?? new byte[0];
        }

        /// <summary>
        /// Inverse of BytesString, taking 2 bytes per char. nBytes is capped at the buffer length.
        /// An empty buffer, a null buffer or a count below 1 gives "".
        /// </summary>
        static public string StringBytes(byte[] bytes, int nBytes)
        {
            if (bytes == null || nBytes < 1)
                return "";

            if (nBytes > bytes.Length)
                nBytes = bytes.Length;

            // The span is 2, the size of a char.
            int nCharSpan = System.BitConverter.GetBytes(' ').Length;
            string sVal = "";
            for (int i = 0; i < nBytes; i += nCharSpan)
            {
                sVal += System.BitConverter.ToChar(bytes, i);
            }
            return sVal;
        }

        /// <summary>False when the text was not written.</summary>
        static public bool WritePipe(int hPipe, string sVal)
        {
            if (hPipe == INVALID_PIPE)
                return false;

            byte[] bytes = BytesString(sVal);

            int nWritten;
            int result = PipeUtil.WriteFile(hPipe, bytes, bytes.Length, out nWritten, IntPtr.Zero);
            return result != 0;
        }

        /// <summary>
        /// Creates the server end: inbound only, message mode and PIPE_NOWAIT. Up to 10 instances,
        /// a 10000-byte out buffer, a 2000-byte in buffer and a 10000 ms default timeout. Returns
        /// INVALID_PIPE on failure.
        /// </summary>
        static public int OpenReadPipe(string szPipeName)
        {
            return PipeUtil.CreateNamedPipe(
                szPipeName,             // Named pipe name
                PIPE_ACCESS_INBOUND | FILE_FLAG_WRITE_THROUGH,
                PIPE_READMODE_MESSAGE | PIPE_TYPE_MESSAGE | PIPE_NOWAIT,
                10,
                10000,
                2000,
                10000,
                0
                );
        }

        public enum ReadPipeResult { True, False, Broken };

        /// <summary>
        /// Reads at most 256 bytes, i.e. 128 chars, per call. True means text was read. False means
        /// the read failed for a reason other than a broken pipe, such as no data yet in no-wait
        /// mode. Broken means the handle is invalid or the writer has closed. A longer message
        /// comes in parts, one per call.
        /// </summary>
        static public ReadPipeResult ReadPipe(int hPipe, out string sVal)
        {
            byte[] bytes = new byte[256];
            int nBytes = 0;
            sVal = "";

            if (hPipe == INVALID_PIPE)
                return ReadPipeResult.Broken;

            int isGood = ReadFile(hPipe, bytes, bytes.Length, out nBytes, IntPtr.Zero);
            if (isGood != 0 || Marshal.GetLastWin32Error() == ERROR_MORE_DATA)
            {
                sVal = StringBytes(bytes, nBytes);
                return ReadPipeResult.True;
            }
            else if (Marshal.GetLastWin32Error() != ERROR_BROKEN_PIPE)
                return ReadPipeResult.False;
            return ReadPipeResult.Broken;
        }

        static public void CloseReadPipe(int hPipe)
        {
            if (hPipe == INVALID_PIPE)
                return;

            CloseHandle(hPipe);
        }
    }
}
