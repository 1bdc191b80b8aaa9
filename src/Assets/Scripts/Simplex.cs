/// <summary>
/// Computes deterministic 3D simplex noise. A fixed permutation table, shuffled once with seed 0,
/// hashes each lattice corner to one of 12 gradient directions. Noise sums the falloff-weighted
/// parts of the four corners of the simplex that holds the point, so the same input gives the same
/// output on every run.
/// </summary>
public static class Simplex
{
    static readonly int[] GRADIENTS = new int[]
    {
        1, 1, 0, -1, 1, 0, 1, -1, 0, -1, -1, 0,
        1, 0, 1, -1, 0, 1, 1, 0, -1, -1, 0, -1,
        0, 1, 1, 0, -1, 1, 0, 1, -1, 0, -1, -1
    };
    /// <summary>
    /// The table is doubled to 512 entries so the nested lookups stay in range: the largest index
    /// is 255 + 1 + 255 = 511.
    /// </summary>
    static readonly int[] perm = BuildPermutation();

    static int[] BuildPermutation()
    {
        int[] p = new int[256];
        for (int i = 0; i < 256; i++)
        {
            p[i] = i;
        }
        PBUtils.Shuffle(p, new System.Random(0));

        int[] doubled = new int[512];
        for (int i = 0; i < 512; i++)
        {
            doubled[i] = p[i & 255];
        }
        return doubled;
    }

    // 3D simplex noise, in 0..1.
    public static float Noise(float x, float y, float z)
    {
        const float F3 = 1f / 3f;
        const float G3 = 1f / 6f;

        float skew = (x + y + z) * F3;
        int i = (int)System.Math.Floor(x + skew);
        int j = (int)System.Math.Floor(y + skew);
        int k = (int)System.Math.Floor(z + skew);
        float unskew = (i + j + k) * G3;
        float x0 = x - (i - unskew);
        float y0 = y - (j - unskew);
        float z0 = z - (k - unskew);

        int i1, j1, k1, i2, j2, k2;
        // The order of x0, y0 and z0 picks the tetrahedron: the second corner steps along the
        // largest offset, the third along the two largest. Example: x0=0.5, y0=0.2, z0=0.3 gives
        // (1,0,0) then (1,0,1).
        if (x0 >= y0)
        {
            if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
            else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
            else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
        }
        else
        {
            if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
            else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
            else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
        }

        int ii = i & 255;
        int jj = j & 255;
        int kk = k & 255;

        float n = Corner(x0, y0, z0, perm[ii + perm[jj + perm[kk]]])
            + Corner(x0 - i1 + G3, y0 - j1 + G3, z0 - k1 + G3, perm[ii + i1 + perm[jj + j1 + perm[kk + k1]]])
            + Corner(x0 - i2 + 2f * G3, y0 - j2 + 2f * G3, z0 - k2 + 2f * G3, perm[ii + i2 + perm[jj + j2 + perm[kk + k2]]])
            + Corner(x0 - 1f + 3f * G3, y0 - 1f + 3f * G3, z0 - 1f + 3f * G3, perm[ii + 1 + perm[jj + 1 + perm[kk + 1]]]);

        // 32 * n lies in -1..1
        return 0.5f + 16f * n;
    }

    static float Corner(float x, float y, float z, int hash)
    {
        // A corner's influence fades to zero at squared distance 0.6, so farther corners add
        // nothing.
        float t = 0.6f - x * x - y * y - z * z;
        if (t < 0f)
        {
            return 0f;
        }
        // The hash is never negative, since it comes from the table, so hash % 12 picks one of the
        // 12 gradient triples.
        int g = (hash % 12) * 3;
        t *= t;
        return t * t * (GRADIENTS[g] * x + GRADIENTS[g + 1] * y + GRADIENTS[g + 2] * z);
    }
}
