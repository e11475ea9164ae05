/*
 * Saves text as XXTEA-encrypted bytes and loads it back, using one fixed key. Saving turns the
 * UTF-8 bytes into 32-bit words plus a final word holding the byte count, runs the rounds and
 * writes every word. Loading runs the rounds backwards and trims the result to that count. A
 * missing file loads as an empty string.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// The app's own data files: saved XXTEA-encrypted and read back as text.
/// </summary>
public class XXTeaFile
{
    private static readonly byte[] KEY = Encoding.UTF8.GetBytes("qp.game.xxtea.k!");
    private const uint DELTA = 0x9E3779B9;

    public static string LoadFileByXXTea(string strFile)
    {
        if (!File.Exists(strFile))
        {
            return string.Empty;
        }
        return Encoding.UTF8.GetString(Decrypt(File.ReadAllBytes(strFile)));
    }

    public static void SaveFileByXXTea(string strFile, string strBody)
    {
        File.WriteAllBytes(strFile, Encrypt(Encoding.UTF8.GetBytes(strBody)));
    }

    // 明文长度存在最后一个字
    private static byte[] Encrypt(byte[] data)
    {
        uint[] v = ToUInts(data, true);
        uint[] k = ToUInts(KEY, false);
        int n = v.Length;
        uint z = v[n - 1], y, sum = 0, e;
        // The round count is six plus 52/n; for a 5-byte text n is 3 words, so q is 23.
        int p, q = 6 + 52 / n;
        while (q-- > 0)
        {
            sum += DELTA;
            e = sum >> 2 & 3;
            for (p = 0; p < n - 1; p++)
            {
                y = v[p + 1];
                z = v[p] += MX(sum, y, z, p, e, k);
            }
            y = v[0];
            // p is n-1 here, so the last word is mixed with the first, closing the ring.
            z = v[n - 1] += MX(sum, y, z, p, e, k);
        }
        return ToBytes(v, false);
    }

    private static byte[] Decrypt(byte[] data)
    {
        uint[] v = ToUInts(data, false);
        uint[] k = ToUInts(KEY, false);
        int n = v.Length;
        uint z, y = v[0], e;
        int p, q = 6 + 52 / n;
        // This is DELTA added q times, wrapping at 2^32; since DELTA is odd, sum first reaches
        // zero after exactly q rounds, matching Encrypt.
        uint sum = (uint)(q * DELTA);
        while (sum != 0)
        {
            e = sum >> 2 & 3;
            for (p = n - 1; p > 0; p--)
            {
                z = v[p - 1];
                y = v[p] -= MX(sum, y, z, p, e, k);
            }
            z = v[n - 1];
            y = v[0] -= MX(sum, y, z, p, e, k);
            sum -= DELTA;
        }
        return ToBytes(v, true);
    }

    private static uint MX(uint sum, uint y, uint z, int p, uint e, uint[] k)
    {
        return (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (k[p & 3 ^ e] ^ z);
    }

    private static uint[] ToUInts(byte[] data, bool includeLength)
    {
        int n = (data.Length + 3) / 4;
        // With the length word there are always at least two words, as the rounds need; an empty
        // text gives the words 0 and 0.
        uint[] result = new uint[includeLength ? Math.Max(n, 1) + 1 : Math.Max(n, 2)];
        Buffer.BlockCopy(data, 0, result, 0, data.Length);
        if (includeLength)
        {
            result[result.Length - 1] = (uint)data.Length;
        }
        return result;
    }

    private static byte[] ToBytes(uint[] data, bool includeLength)
    {
        int n = data.Length * 4;
        if (includeLength)
        {
            // The stored byte count drops the zero padding that ToUInts added.
            n = (int)data[data.Length - 1];
        }
        byte[] result = new byte[n];
        Buffer.BlockCopy(data, 0, result, 0, n);
        return result;
    }
}
