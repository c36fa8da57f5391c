using System;

namespace PrisaBex
{
    /// <summary>
    /// A dotted version number such as "1.0.0", compared part by part; a missing part counts as 0.
    /// </summary>
    public class NPVersion : ICloneable
    {
        int[] parts;

        public NPVersion()
        {
            parts = new int[] { 0, 0, 0 };
        }

        /// <summary>
        /// Text that does not parse throws.
        /// </summary>
        public NPVersion(string version)
        {
            if (!FromString(version))
                throw new ArgumentException("Not a version: " + version);
        }

        /// <summary>
        /// Returns false, and keeps the current value, when the text is not one to four dotted
        /// non-negative whole numbers.
        /// </summary>
        public bool FromString(string version)
        {
            if (version == null)
                return false;
            string[] pieces = version.Trim().Split('.');
            if (pieces.Length > 4)
                return false;
            int[] read = new int[pieces.Length];
            for (int i = 0; i < pieces.Length; i++)
            {
                uint n;
                if (!uint.TryParse(pieces[i], System.Globalization.NumberStyles.None, null, out n) || n > int.MaxValue)
                    return false;
                read[i] = (int)n;
            }
            parts = read;
            return true;
        }

        public int Compare(NPVersion other)
        {
            int count = Math.Max(parts.Length, other.parts.Length);
            for (int i = 0; i < count; i++)
            {
                int mine = i < parts.Length ? parts[i] : 0;
                int theirs = i < other.parts.Length ? other.parts[i] : 0;
                if (mine != theirs)
                    return mine < theirs ? -1 : 1;
            }
            return 0;
        }

        public object Clone()
        {
            NPVersion copy = new NPVersion();
            copy.parts = (int[])parts.Clone();
            return copy;
        }

        public override string ToString()
        {
            return string.Join(".", parts);
        }
    }
}
