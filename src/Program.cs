/*
 * Main picks a command by matching the whole argument array, so an extra or missing argument falls
 * through to the usage line and exit code 2. Each command reads the entire input file. It then
 * prints the detected format, prints one line per child, or writes the zlib-compressed or
 * decompressed bytes to the output path. Bad data, overflow and I/O failures, including a missing
 * file, print only their message and exit with 1.
 */
namespace DorsaRix.Pac19Helper;

internal static class Program
{
    internal static int Main(string[] args)
    {
        try
        {
            switch (args)
            {
                case ["detect", var file]:
                    Console.WriteLine(PacFormat.Detect(File.ReadAllBytes(file)));
                    return 0;
                case ["list", var file]:
                    foreach (var child in PacFormat.ReadChildren(File.ReadAllBytes(file)))
                        Console.WriteLine(child);
                    return 0;
                case ["compress", var input, var output]:
                    File.WriteAllBytes(output, CompressionCodec.CompressZlib(File.ReadAllBytes(input)));
                    return 0;
                case ["decompress", var input, var output]:
                    File.WriteAllBytes(output, CompressionCodec.DecompressZlib(File.ReadAllBytes(input)));
                    return 0;
                default:
                    Console.Error.WriteLine("usage: detect FILE | list FILE | compress IN OUT | decompress IN OUT");
                    return 2;
            }
        }
        catch (Exception e) when (e is InvalidDataException or OverflowException or IOException)
        {
            // Bad data or an unreadable file is the user's to fix, so no stack trace.
            Console.Error.WriteLine(e.Message);
            return 1;
        }
    }
}
