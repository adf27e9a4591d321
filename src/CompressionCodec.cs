/*
 * Wraps and unwraps zlib data in a 16-byte header: the "ZLIB" tag, two fixed bytes at offsets 4
 * and 5, the compressed length at offset 8 and the expanded length at offset 12, each a
 * BitConverter uint32. CompressZlib writes that header and DecompressZlib checks it and enforces
 * both lengths, so a round trip returns the input bytes.
 */
using System.IO.Compression;
using System.Text;

namespace DorsaRix.Pac19Helper;

internal static class CompressionCodec
{
    internal static byte[] DecompressZlib(byte[] stored)
    {
        if (stored.Length < 16 || PacFormat.Detect(stored) != "ZLIB")
            throw new InvalidDataException("The ZLIB entry header is invalid.");

        // Checked casts throw OverflowException when a stored uint exceeds int.MaxValue, such as
        // 0x80000000.
        int compressed = checked((int)BitConverter.ToUInt32(stored, 8));
        int expanded = checked((int)BitConverter.ToUInt32(stored, 12));
        // The payload must fit after the header; bytes past the compressed length are ignored.
        if (compressed < 0 || compressed > stored.Length - 16)
            throw new InvalidDataException("The ZLIB compressed size is invalid.");

        using var input = new MemoryStream(stored, 16, compressed, writable: false);
        using var zlib = new ZLibStream(input, CompressionMode.Decompress);
        using var output = new MemoryStream();
        var buffer = new byte[81920];
        long total = 0;
        int read;
        while ((read = zlib.Read(buffer, 0, buffer.Length)) > 0)
        {
            total += read;
            // Throws as soon as output passes the declared size rather than buffering the whole
            // stream first.
            if (total > expanded)
                throw new InvalidDataException("The ZLIB expanded size does not match its header.");
            output.Write(buffer, 0, read);
        }

        byte[] raw = output.ToArray();
        // Catches streams that end short, e.g. expanded 100 with only 90 bytes read.
        if (raw.Length != expanded)
            throw new InvalidDataException("The ZLIB expanded size does not match its header.");
        return raw;
    }

    internal static byte[] CompressZlib(byte[] raw)
    {
        using var output = new MemoryStream();
        // Disposing the ZLibStream flushes the final block, and leaveOpen keeps output usable for
        // ToArray.
        using (var zlib = new ZLibStream(output, CompressionLevel.SmallestSize, leaveOpen: true))
            zlib.Write(raw);
        byte[] compressed = output.ToArray();
        var stored = new byte[16 + compressed.Length];
        Encoding.ASCII.GetBytes("ZLIB").CopyTo(stored, 0);
        stored[4] = 0x30; stored[5] = 0x12;
        BitConverter.GetBytes((uint)compressed.Length).CopyTo(stored, 8);
        BitConverter.GetBytes((uint)raw.Length).CopyTo(stored, 12);
        compressed.CopyTo(stored, 16);
        return stored;
    }
}
