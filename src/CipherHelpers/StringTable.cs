using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace CipherHelpers
{
    /// <summary>
    /// The string table of the plug-in and the hash of the embedded assemblies' names.
    /// </summary>
    internal static class StringTable
    {
        /// <summary>
        /// Keys are fixed lookup ids used by callers, not positions in a list. GetString throws
        /// KeyNotFoundException for any key missing here.
        /// </summary>
        private static readonly Dictionary<int, string> m_strings = new Dictionary<int, string>
        {
            { 0, "*.jpg" },                                          // chessboard images, tried first
            { 14, "*.bmp" },                                         // chessboard images, tried next
            { 28, "{0} corners found, {1} images left" },            // console line of the calibration
            { 106, Path.DirectorySeparatorChar.ToString() },         // image folder + separator ...
            { 142, ".xml" },                                         // ... + folder name + extension: the calibration file
            { 18892, "TORLATIX.LaserScan.EmbeddedAssemblies." },     // resource prefix of the embedded assemblies
            { 18924, ".dll" }
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetString(int index)
        {
            return m_strings[index];
        }

        /// <summary>
        /// Hashes the bytes of an assembly name (SHA-1).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] HashAssemblyName(byte[] data)
        {
            // Returns the 20-byte SHA-1 digest of the given bytes. A new hash instance is created
            // and disposed on every call.
            using (SHA1 sha = SHA1.Create())
                return sha.ComputeHash(data);
        }
    }
}
