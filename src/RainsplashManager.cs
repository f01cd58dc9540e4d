/*
 * GetPreGennedMesh builds the splash mesh on its first call and returns that same Mesh to every
 * later caller. Changing the public fields afterwards therefore has no effect on it.
 */
using UnityEngine;

/// <summary>
/// 为子物体RainsplashBox预先生成雨滴溅射的网格：随机分布在areaSize x areaHeight x areaSize的范围内
/// </summary>
public class RainsplashManager : MonoBehaviour
{
    public int numberOfParticles = 100;
    public float areaSize = 10.0f;
    public float areaHeight = 4.0f;
    public float splashSize = 0.1f;

    private Mesh preGennedMesh;

    public Mesh GetPreGennedMesh()
    {
        if (preGennedMesh == null)
        {
            preGennedMesh = CreateMesh();
        }
        return preGennedMesh;
    }

    Mesh CreateMesh()
    {
        // Each splash takes four vertices and six triangle indices: 100 splashes give 400 vertices
        // and 600 indices.
        Vector3[] verts = new Vector3[numberOfParticles * 4];
        Vector2[] uvs = new Vector2[numberOfParticles * 4];
        int[] tris = new int[numberOfParticles * 6];
        for (int i = 0; i < numberOfParticles; i++)
        {
            // x and z are centred on the local origin, while y runs upward from 0 to areaHeight.
            Vector3 pos = new Vector3(Random.Range(-areaSize * 0.5f, areaSize * 0.5f), Random.Range(0.0f, areaHeight), Random.Range(-areaSize * 0.5f, areaSize * 0.5f));
            int v = i * 4;
            // Each splash is a flat square in the xz plane, 2 × splashSize across, with its
            // corners listed going round it.
            verts[v] = pos + new Vector3(-splashSize, 0, -splashSize);
            verts[v + 1] = pos + new Vector3(splashSize, 0, -splashSize);
            verts[v + 2] = pos + new Vector3(splashSize, 0, splashSize);
            verts[v + 3] = pos + new Vector3(-splashSize, 0, splashSize);
            uvs[v] = new Vector2(0, 0);
            uvs[v + 1] = new Vector2(1, 0);
            uvs[v + 2] = new Vector2(1, 1);
            uvs[v + 3] = new Vector2(0, 1);
            int t = i * 6;
            // Both triangles share the v to v+2 diagonal and are wound the same way.
            tris[t] = v;
            tris[t + 1] = v + 2;
            tris[t + 2] = v + 1;
            tris[t + 3] = v;
            tris[t + 4] = v + 3;
            tris[t + 5] = v + 2;
        }

        Mesh mesh = new Mesh();
        mesh.name = "RainsplashMesh";
        mesh.vertices = verts;
        mesh.uv = uvs;
        mesh.triangles = tris;
        // 覆盖整个区域，使RainsplashBox在区域可见时收到OnBecameVisible
        mesh.bounds = new Bounds(new Vector3(0, areaHeight * 0.5f, 0), new Vector3(areaSize, areaHeight, areaSize));
        return mesh;
    }
}
