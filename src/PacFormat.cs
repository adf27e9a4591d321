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
}
