/*
 * Builds a flat strip mesh of two vertex rows and animates the top row, or both rows mirrored,
 * with scrolling Perlin noise as a water surface. Start sizes the strip from vertRes and the
 * object's x scale, fills the MeshFilter's mesh with vertices, triangles and UVs, then keeps a
 * copy of the vertices that UpdateWater edits and writes back on odd frames. Noise is sampled
 * after undoing the object's scale and adding its local x position, so the waves follow where the
 * strip sits.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
public class Water : MonoBehaviour {
    /// <summary>
    /// Columns per unit of x scale; e.g. vertRes 1 with scale.x 10.2 gives size 11, so 12 vertices
    /// per row and 24 in all.
    /// </summary>
    public float vertRes = 1;
    public float noiseScale = 10f;
    public float waveHeight = 1;
    public Vector2 offsetSpeed = Vector2.zero;
    public bool waveBothSides = false;
    public Vector2 offset = Vector2.zero;

    /// <summary>
    /// Number of quads across; each row holds size + 1 vertices.
    /// </summary>
    int size;
    Mesh mesh;
    Vector3[] verts;
    List<Vector3> newVerts = new List<Vector3>();
    List<int> newTris = new List<int>();
    Texture2D waterTex;
    const int texRes = 1024;
    Vector2 scale;

    void Start() {
        // Scale is captured once, so later scale changes neither resize the mesh nor change the
        // noise mapping.
        scale = transform.localScale;
        size = Mathf.CeilToInt(vertRes * scale.x);
        mesh = GetComponent<MeshFilter>().mesh;
        CreateWater();
        // Read after CreateWater so that verts holds the bottom row first and the top row second,
        // the order UpdateWater relies on.
        verts = mesh.vertices;
    }

    void Update() {
        offset += offsetSpeed * Time.deltaTime;

        // Geometry is rebuilt only every other frame, while the offset still advances every frame.
        if (Time.frameCount % 2 == 1)
        {
            UpdateWater();
        }
    }

    void UpdateWater() {

        float tempWave;    
        float FOffset = transform.localPosition.x;
        // The first half of verts is the bottom row (y = -0.5), the second half the top row (y =
        // 0.5).
        int verticesHalf = Mathf.CeilToInt(verts.Length / 2f);

        if (!waveBothSides)
        {
            for (int i = verticesHalf; i < verts.Length; i++)
            {
                // Mesh x runs from -0.5 to 0.5; multiplying by scale.x and adding the local x
                // gives parent-space units before dividing by noiseScale.
                tempWave = Mathf.PerlinNoise((verts[i].x * scale.x + FOffset) / noiseScale + offset.x, offset.y);
                // Dividing by scale.y keeps the wave height in parent units once the object's y
                // scale is applied.
                verts[i].y = 0.5f + tempWave * waveHeight / scale.y;
            }
        }
        else
        {
            // Each bottom vertex is pushed down by the same noise as the top vertex in its column,
            // mirroring the wave.
            for (int i = 0; i < verticesHalf; i++)
            {
                tempWave = Mathf.PerlinNoise((verts[i].x * scale.x + FOffset) / noiseScale + offset.x, offset.y);
                verts[i + verticesHalf].y = 0.5f + tempWave * waveHeight / scale.y;
                verts[i].y = -0.5f - tempWave * waveHeight / scale.y;
            }
        }

        mesh.vertices = verts;
    }

    void CreateWater() {
        CreateWaterVerts();
        CreateWaterTris();
        // Cleared first so the old triangle indices never refer past the new vertex array.
        mesh.Clear();
        mesh.vertices = newVerts.ToArray();
        mesh.triangles = newTris.ToArray();
        SetUV();
        mesh.RecalculateNormals();
    }

    void CreateWaterVerts() {

        float size2 = (float)size;

        for (int y = 0; y <= 1; y++)
        {
            for (int x = 0; x <= size; x++)
            {
                // x steps from -0.5 to 0.5 by 1/size and y is -0.5 then 0.5, giving a unit strip
                // that the transform scales; e.g. size 4 gives x = -0.5, -0.25, 0, 0.25, 0.5.
                newVerts.Add(new Vector3((x - size2 / 2) / size2, y - 0.5f, 0));
            }
        }
    }

    void CreateWaterTris() {
        // Two triangles per column join bottom vertices x and x+1 with the top vertices above
        // them; e.g. size 4, x 0 gives (0,6,1) and (0,5,6).
        for (int y = 0; y < 1; y++) {
            for (int x = 0; x < size; x++) {
                newTris.Add(x + y * (size + 1));
                newTris.Add((x + 1) + (y + 1) * (size + 1));
                newTris.Add((x + 1) + y * (size + 1));

                newTris.Add(x + y * (size + 1));
                newTris.Add(x + (y + 1) * (size + 1));
                newTris.Add((x + 1) + (y + 1) * (size + 1));
            }
        }
    }

    void CreateTexture()
    {
        waterTex = new Texture2D(texRes, texRes, TextureFormat.ARGB32, false);

        for (int i = 0; i < texRes; i++)
        {
            for (int j = 0; j < texRes; j++)
            {
                float point = Mathf.PerlinNoise(i * scale.x / 2000, j * scale.y / 1000);

                if (point > 0.45f && point < 0.55f)
                {
                    waterTex.SetPixel(i, j, Color.green * point);
                }
                else if (point >= 0.6f)
                {
                    point = 1 - (point - 0.5f);
                    waterTex.SetPixel(i, j, Color.blue * point);
                }
                
            }
        }

        waterTex.Apply();
        GetComponent<Renderer>().material.mainTexture = waterTex;
    }

    void SetUV()
    {
        float tempSize = (float)size;
        List<Vector2> UVs = new List<Vector2>();

        for (int y = 0; y <= 1; y++)
        {
            for (int x = 0; x <= size; x++)
            {
                // U spans 0 to 1 across the strip and V is 0 on the bottom row and 1 on the top,
                // in the same order as the vertices.
                UVs.Add(new Vector2(x / tempSize, y));
            }
        }

        mesh.uv = UVs.ToArray();
    }
}
