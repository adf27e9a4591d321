/*
 * Tests drive the commands through Program.Main with Console.Out redirected. They check PacFormat
 * and the codec against bytes that PacFixtures builds, comparing the children read back with the
 * offsets and lengths the fixture layouts imply.
 */
using System.Text;
using Xunit;

namespace DorsaRix.Pac19Helper;

// One class, so the tests that swap Console.Out never run side by side.
public class PacTests
{
    private static (int Code, string Output) Run(params string[] args)
    {
        var output = new StringWriter();
        // The writer stays installed after the call, and each Run sets a fresh one, so one
        // command's output never carries into the next.
        Console.SetOut(output);
        return (Program.Main(args), output.ToString().Trim());
    }

    [Fact]
    public void CommandsRoundTripAFile()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        string Temp(string name) => Path.Combine(dir, name);
        var text = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("PAC container ", 50)));
        File.WriteAllBytes(Temp("a.txt"), text);

        Assert.Equal(0, Run("compress", Temp("a.txt"), Temp("a.zlib")).Code);
        Assert.Equal((0, "ZLIB"), Run("detect", Temp("a.zlib")));
        Assert.Equal(0, Run("decompress", Temp("a.zlib"), Temp("b.txt")).Code);
        Assert.Equal(text, File.ReadAllBytes(Temp("b.txt")));
        // A missing file raises FileNotFoundException, an IOException, which Main turns into exit
        // code 1.
        Assert.Equal(1, Run("detect", Temp("missing")).Code);
        Assert.Equal(2, Run("detect").Code);
        File.WriteAllBytes(Temp("a.pac"), PacFixtures.BuildShdc(text));
        Assert.Equal((0, new ChildInfo("1", 128, text.Length, 96).ToString()), Run("list", Temp("a.pac")));
    }

    [Fact]
    public void DecompressRejectsBadHeaders()
    {
        var good = CompressionCodec.CompressZlib(new byte[100]);
        byte[] With(int at, uint value)
        {
            var stored = (byte[])good.Clone();
            BitConverter.GetBytes(value).CopyTo(stored, at);
            return stored;
        }

        // The cases are a 15-byte truncation, an overwritten magic, the field at byte 8 set to the
        // stored length, and the field at byte 12 set one above and one below the 100-byte input
        // size.
        foreach (var stored in new[]
        {
            good[..15], With(0, 0x44434853), With(8, (uint)good.Length), With(12, 101), With(12, 99),
        })
            Assert.Throws<InvalidDataException>(() => CompressionCodec.DecompressZlib(stored));
    }

    [Fact]
    public void DetectNamesContainersAndRejectsOthers()
    {
        Assert.Equal("SHDC", PacFormat.Detect(PacFixtures.BuildShdc(new byte[10])));
        Assert.Equal("HSPC", PacFormat.Detect(PacFixtures.BuildHspc(new byte[10])));
        Assert.Equal("unknown", PacFormat.Detect(Encoding.ASCII.GetBytes("ZLI")));
        Assert.Equal("unknown", PacFormat.Detect(Encoding.ASCII.GetBytes("PK\u0003\u0004")));
    }

    [Fact]
    public void ReadChildrenFindsEachFixturesChild()
    {
        var child = Encoding.ASCII.GetBytes("0123456789");
        var shdc = PacFixtures.BuildShdc(child);
        var hspc = PacFixtures.BuildHspc(child);

        Assert.Equal([new ChildInfo("1", 128, 10, 96)], PacFormat.ReadChildren(shdc));
        // Traced through ReadChildren, the entry at 4096 is two blocks in, so a block is 2048
        // bytes; offset 6144 is three blocks, and the length is one 256-byte unit, not the 10
        // bytes written.
        Assert.Equal([new ChildInfo("TEST0001", 6144, 256, 4096)], PacFormat.ReadChildren(hspc));
        Assert.Equal(child, shdc[128..138]);
        Assert.Equal(child, hspc[6144..6154]);
    }

    [Fact]
    public void ReadChildrenRejectsBrokenContainers()
    {
        var shdc = PacFixtures.BuildShdc(new byte[10]);
        var hspc = PacFixtures.BuildHspc(new byte[100]);

        // The 100-byte SHDC cut leaves the 16-byte entry at 96 past the end, the HSPC cut at 6200
        // ends before the child's last byte at 6400, and compressed bytes detect as ZLIB.
        foreach (var raw in new[] { shdc[..100], hspc[..6200], CompressionCodec.CompressZlib(shdc) })
            Assert.Throws<InvalidDataException>(() => PacFormat.ReadChildren(raw));
    }
}
