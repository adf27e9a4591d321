/*
 * Builds SHDC and HSPC containers in memory that each wrap one child byte array at a fixed data
 * offset, writing the header fields and a single index entry with BitConverter. The output depends
 * only on the child bytes, so repeated calls give identical arrays.
 */
using System.Text;

namespace DorsaRix.Pac19Helper;

// Deterministic synthetic container generators.
internal static class PacFixtures
{
    internal static byte[] BuildShdc(byte[] child)
    {
        // The index entry at 96 holds the value 1, data offset 128 and the child length as a
        // ulong, and the child itself starts at 128.
        const int index = 96;
        const int data = 128;
        var raw = new byte[data + child.Length];

        Encoding.ASCII.GetBytes("SHDC").CopyTo(raw, 0);
        BitConverter.GetBytes(1u).CopyTo(raw, 12);
        BitConverter.GetBytes((uint)index).CopyTo(raw, 28);
        BitConverter.GetBytes(16u).CopyTo(raw, 32);
        BitConverter.GetBytes(1u).CopyTo(raw, 56);

        BitConverter.GetBytes(1u).CopyTo(raw, index);
        BitConverter.GetBytes((uint)data).CopyTo(raw, index + 4);
        BitConverter.GetBytes((ulong)child.Length).CopyTo(raw, index + 8);

        child.CopyTo(raw, data);
        return raw;
    }

    internal static byte[] BuildHspc(byte[] child)
    {
        const int index = 4096;
        const int data = 6144;
        // Rounds the total up to 2048-byte blocks, so a 100-byte child gives 6244 bytes, rounded
        // to 8192.
        int size = (data + child.Length + 0x7ff) / 0x800 * 0x800;
        var raw = new byte[size];

        Encoding.ASCII.GetBytes("HSPC").CopyTo(raw, 0);
        BitConverter.GetBytes(64u).CopyTo(raw, 8);
        BitConverter.GetBytes(0x800u).CopyTo(raw, 12);
        BitConverter.GetBytes(0u).CopyTo(raw, 24);
        BitConverter.GetBytes(1u).CopyTo(raw, 56);
        // Writes the size minus 10240, clamped at zero, which is 0 for the 8192-byte example.
        BitConverter.GetBytes((uint)Math.Max(0, size - 10240)).CopyTo(raw, 60);
        Encoding.ASCII.GetBytes("TEST0001").CopyTo(raw, 2048);   // ASCII name, block 1

        // The offset is stored in 2048-byte blocks: 6144 / 2048 = 3.
        BitConverter.GetBytes((uint)(data / 0x800)).CopyTo(raw, index);          // offset → block 3
        // The length is stored in 256-byte units rounded up, so a 100-byte child stores 1.
        BitConverter.GetBytes((uint)((child.Length + 255) / 256)).CopyTo(raw, index + 4);
        child.CopyTo(raw, data);
        return raw;
    }
}
