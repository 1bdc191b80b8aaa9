/*
 * Turns this object's own mesh into a health bar. Vertices 0 to 7 get the indicator colour, 8 to
 * 15 the body colour, and the rest are transparent. SetHealthNormalized moves the y of vertices 4
 * to 7 and 12 to 15, so the mesh needs at least 16 vertices.
 */
using UnityEngine;

public class GeometryHealth : MonoBehaviour
{
    public Color bodyColor;
    public Color healthIndicatorColor;

    Mesh m;

    void Awake()
    {
        MeshFilter mf = GetComponent<MeshFilter>();

        // MeshFilter.mesh gives this renderer its own mesh copy, so the colour and vertex edits
        // don't touch other objects.
        m = mf.mesh;

        SetupBodyColor();
    }

    public void SetupBodyColor()
    {
        Color[] colors = new Color[m.vertexCount];

        for(int i = 0; i < m.vertexCount; i++)
        {
            if (i < 8)
            {
                colors[i] = healthIndicatorColor;
            }
            else if(i < 16)
            {
                colors[i] = bodyColor;
            }
            else
            {
                colors[i] = new Color(0, 0, 0, 0);
            }
        }

        m.colors = colors;
    }

    public void SetHealthNormalized(float healthNormalized)
    {
        // Maps 0..1 onto -0.4..0.4: full health gives 0.4, half gives 0 and empty gives -0.4.
        healthNormalized -= 0.5f;
        healthNormalized *= 0.8f;
        Vector3[] verts = m.vertices;
        verts[4] .y = healthNormalized;
        verts[5] .y = healthNormalized;
        verts[6] .y = healthNormalized;
        verts[7] .y = healthNormalized;

        verts[12].y = healthNormalized;
        verts[13].y = healthNormalized;
        verts[14].y = healthNormalized;
        verts[15].y = healthNormalized;

        m.vertices = verts;
    }
}
