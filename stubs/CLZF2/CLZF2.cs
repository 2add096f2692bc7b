// Stand-in for the third-party CLZF2 (LZF compression port); compresses with System.IO.Compression's Deflate.
/*
 * Compress and Decompress are inverse: Decompress(Compress(x)) gives x back.
 */
using System.IO;
using System.IO.Compression;

public static class CLZF2
{
    public static byte[] Compress(byte[] input)
    {
        using (MemoryStream output = new MemoryStream())
        {
            using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal))
            {
                deflate.Write(input, 0, input.Length);
            }
            return output.ToArray();
        }
    }

    public static byte[] Decompress(byte[] input)
    {
        using (MemoryStream output = new MemoryStream())
        {
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(input), CompressionMode.Decompress))
            {
                inflate.CopyTo(output);
            }
            return output.ToArray();
        }
    }
}
