using System.Text;

namespace DorsaRix.Pac19Helper;

internal static class PacFormat
{
    // The format is named by the file's first four bytes.
    internal static string Detect(byte[] raw)
    {
        var magic = raw.Length < 4 ? "" : Encoding.ASCII.GetString(raw, 0, 4);
        return magic is "ZLIB" or "SHDC" or "HSPC" ? magic : "unknown";
    }

    // The layout is the one PacFixtures writes; offsets and sizes past int.MaxValue throw
    // OverflowException, as in the codec.
    internal static List<ChildInfo> ReadChildren(byte[] raw)
    {
        var format = Detect(raw);
        // The header fields read below end at byte 60.
        if (format is not ("SHDC" or "HSPC") || raw.Length < 60)
            throw new InvalidDataException("The file is not an SHDC or HSPC container.");
        var children = new List<ChildInfo>();
        checked
        {
            int U32(int at) => (int)BitConverter.ToUInt32(raw, at);
            void Inside(int start, int length, string what)
            {
                if (start + length > raw.Length)
                    throw new InvalidDataException($"A {what} runs past the end of the file.");
            }

            for (int i = 0; i < U32(56); i++)
            {
                ChildInfo child;
                if (format == "SHDC")
                {
                    int entry = U32(28) + i * U32(32);
                    Inside(entry, 16, "table entry");
                    child = new(BitConverter.ToUInt32(raw, entry).ToString(), U32(entry + 4),
                        (int)BitConverter.ToUInt64(raw, entry + 8), entry);
                }
                else
                {
                    // Names start one block in and the index two blocks in, 8 bytes an entry each.
                    int block = U32(12), name = block + i * 8, entry = 2 * block + i * 8;
                    Inside(name, 8, "name");
                    Inside(entry, 8, "table entry");
                    child = new(Encoding.ASCII.GetString(raw, name, 8).TrimEnd('\0'), U32(entry) * block,
                        U32(entry + 4) * 256, entry);
                }
                Inside(child.Offset, child.Length, "child");
                children.Add(child);
            }
        }
        return children;
    }
}
