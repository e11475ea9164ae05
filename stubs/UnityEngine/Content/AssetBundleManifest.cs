// Stand-in for UnityEngine's AssetBundleManifest and Hash128: the manifest asset lists one bundle a line, optionally followed by a space and its hash.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public struct Hash128
    {
        private readonly uint m_U0, m_U1, m_U2, m_U3;

        public Hash128(uint u0, uint u1, uint u2, uint u3)
        {
            m_U0 = u0;
            m_U1 = u1;
            m_U2 = u2;
            m_U3 = u3;
        }

        // Reads up to 32 hex digits (missing ones count as 0); anything else gives the zero hash.
        internal static Hash128 Parse(string hex)
        {
            string digits = hex.Length >= 32 ? hex.Substring(0, 32) : hex.PadRight(32, '0');
            uint[] parts = new uint[4];
            for (int i = 0; i < 4; i++)
            {
                if (!uint.TryParse(digits.Substring(i * 8, 8), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out parts[i]))
                {
                    return new Hash128();
                }
            }
            return new Hash128(parts[0], parts[1], parts[2], parts[3]);
        }

        public override string ToString()
        {
            return m_U0.ToString("x8") + m_U1.ToString("x8") + m_U2.ToString("x8") + m_U3.ToString("x8");
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly List<string> m_Bundles = new List<string>();
        private readonly Dictionary<string, Hash128> m_Hashes = new Dictionary<string, Hash128>();

        internal AssetBundleManifest(string content)
        {
            foreach (string raw in content.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                int space = line.IndexOfAny(new[] { ' ', '\t' });
                string bundle = space < 0 ? line : line.Substring(0, space);
                m_Bundles.Add(bundle);
                m_Hashes[bundle] = space < 0 ? new Hash128() : Hash128.Parse(line.Substring(space + 1).Trim());
            }
        }

        public string[] GetAllAssetBundles()
        {
            return m_Bundles.ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Hash128 hash;
            return m_Hashes.TryGetValue(assetBundleName, out hash) ? hash : new Hash128();
        }
    }
}
