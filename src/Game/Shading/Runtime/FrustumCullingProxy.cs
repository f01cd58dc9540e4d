/*
 * Gives an object a lightweight child that carries FrustumCulling, so the child's visibility
 * drives culling of this object's renderer. Start builds a one-triangle mesh whose bounds take the
 * size of this object's renderer bounds, centred on the child. It places the child at the object's
 * position with identity rotation and adds a MeshRenderer and FrustumCulling. The mesh is owned
 * here and destroyed in OnDestroy.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
    public class FrustumCullingProxy : MonoBehaviour
    {
        GameObject proxyGO;
        Mesh proxyMesh;

        // Use this for initialization
        void Start()
        {
            createProxyGO();
        }

        void Awake()
        {
        }


        void OnDestroy()
        {
            if (proxyMesh != null) Destroy(proxyMesh);
            proxyGO = null;
        }

        void createProxyGO()
        {
            // The guard keeps a second call from building another child.
            if (proxyGO == null)
            {
                Vector3[] planeVerts = new Vector3[] {   Vector3.right,
                                                     Vector3.up,
                                                     Vector3.forward, };
                int[] planeTris = new int[]{0,1,2};

                Mesh m = new Mesh();
                proxyMesh = m;
                m.vertices = planeVerts;
                m.triangles = planeTris;

                Bounds rendererBounds = this.gameObject.GetComponent<Renderer>().bounds;
                // Overriding the bounds makes the proxy's visibility follow the object's size
                // rather than the tiny triangle.
                m.bounds = new Bounds(Vector3.zero, rendererBounds.size);

                proxyGO = new GameObject(gameObject.name + "_FCProxy");
                Debug.Log(proxyGO.name + "is generated!");
                proxyGO.transform.parent = this.gameObject.transform;
                proxyGO.AddComponent<MeshFilter>();
                proxyGO.GetComponent<MeshFilter>().sharedMesh = m;
                proxyGO.AddComponent<MeshRenderer>();
                proxyGO.transform.position = this.gameObject.transform.position;
                proxyGO.transform.rotation = Quaternion.identity;

                proxyGO.AddComponent<FrustumCulling>();
            }
        }
    }
}
