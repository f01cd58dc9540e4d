/*
 * Hides or shows the parent object's renderer depending on whether its world bounds meet the view
 * frustum. The bounds are reduced once to a segment along their longest axis plus two half-extent
 * vectors. Each test clips that segment against the six frustum planes, with each plane's
 * threshold widened by the box's projected half-size. The frustum planes sit in static fields and
 * are computed only by the first instance that asks in a frame; LateUpdate clears the flag so the
 * next frame recomputes. The component expects to sit on a child of the object it culls, as
 * FrustumCullingProxy arranges.
 */
using System.Collections;
using UnityEngine;

namespace Game.Shading.Runtime
{
    [ExecuteInEditMode]
    public class FrustumCulling : MonoBehaviour
    {
        /// <summary>
        /// Set by the first getFrustumPlane call in a frame and cleared in LateUpdate, so all
        /// instances share one plane computation per frame.
        /// </summary>
        static bool frustumDirty = false;
        /// <summary>
        /// Null until first computed; isOutSideFrustum treats null as outside.
        /// </summary>
        static Plane[] frustumPlanes = null;

        Camera cullingCam;
        /// <summary>
        /// q1 and q2 are the centres of the two bounds faces across the longest axis; sExtent and
        /// tExtent are the half-extents along the other two axes.
        /// </summary>
        Vector3 q1;
        Vector3 q2;
        Vector3 sExtent;
        Vector3 tExtent;
        /// <summary>
        /// The bounds are captured once, so later movement or resizing of the parent does not reach
        /// the cached segment.
        /// </summary>
        bool prepared = false;
        bool inDebugMode = false;

        void Start()
        {
        }

        void Awake()
        {
        }

        /// <summary>
        /// Repeats doTestCulling every waitTime seconds until the coroutine is stopped.
        /// </summary>
        IEnumerator startTest(float waitTime)
        {
            while (true)
            {
                doTestCulling();

                yield return new WaitForSeconds(waitTime);
            }
        }

        void doTestCulling()
        {
            // With no parent, or no renderer on the parent, there is nothing to cull.
            if (transform.parent == null)
                return;

            Renderer renderer = transform.parent.gameObject.GetComponent<Renderer>();
            if (renderer == null)
                return;

            prepareForCulling();

            if (!isOutSideFrustum())
            {
                renderer.enabled = true;
            }
            else
            {
                renderer.enabled = false;
            }
        }

        void Update()
        {
            // Runs on every frame in which this component is enabled, so the parent's renderer
            // state follows the camera each frame.
            doTestCulling();
            drawDebug();
        }

        void LateUpdate()
        {
            frustumDirty = false;
        }

        void OnBecameVisible()
        {
            // Driven by this object's own renderer, so the per-frame test runs only while the
            // proxy is visible to some camera.
            enabled = true;
        }

        void OnBecameInvisible()
        {
            enabled = false;
        }

        /// <summary>
        /// Reduces the parent's world-space bounds to the segment q1–q2 along the largest extent
        /// and two perpendicular half-extent vectors. For extents (1, 5, 2) the main axis is y, so
        /// q1 = center + (0, 5, 0), q2 = center − (0, 5, 0), sExtent = (0, 0, 2) and tExtent = (1,
        /// 0, 0). Ties favour the later axis: (2, 2, 2) picks z.
        /// </summary>
        public void prepareForCulling()
        {
            if (prepared)
                return;
            prepared = true;

            Bounds bounds = transform.parent.gameObject.GetComponent<Renderer>().bounds;

            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;
            int mainAxis = extents.x > extents.y ? (extents.x > extents.z ? 0 : (extents.y > extents.z ? 1 : 2)) : (extents.y > extents.z ? 1 : 2);
            Vector3 quadAxis = mainAxis == 0 ? Vector3.right : (mainAxis == 1 ? Vector3.up : Vector3.forward);
            Vector3 sAxis = mainAxis == 0 ? Vector3.up : (mainAxis == 1 ? Vector3.forward : Vector3.right);
            Vector3 tAxis = mainAxis == 0 ? Vector3.forward : (mainAxis == 1 ? Vector3.right : Vector3.up);

            q1 = center + new Vector3(quadAxis.x * extents.x, quadAxis.y * extents.y, quadAxis.z * extents.z);
            q2 = center - new Vector3(quadAxis.x * extents.x, quadAxis.y * extents.y, quadAxis.z * extents.z);
            sExtent = new Vector3(sAxis.x * extents.x, sAxis.y * extents.y, sAxis.z * extents.z);
            tExtent = new Vector3(tAxis.x * extents.x, tAxis.y * extents.y, tAxis.z * extents.z);
        }

        /// <summary>
        /// Returns true when the box lies wholly on the outer side of some frustum plane. With no
        /// camera or no planes it reports outside, which hides the parent. Cameras are tried in the
        /// order current, then main, and the first one found is kept.
        /// </summary>
        bool isOutSideFrustum()
        {
            if (cullingCam == null)
                cullingCam = Camera.current;
            if (cullingCam == null)
                cullingCam = Camera.main;
            if (cullingCam == null)
                return true;

            getFrustumPlane();
            if (frustumPlanes == null)
                return true;

            float r, t, q2ProjOnNormal, q1ProjOnNormal, e;
            Vector3 q1Clip = q1;
            Vector3 q2Clip = q2;

            for (int i = 0; i < 6; i++)
            {
                // r is how far the swept rectangle reaches along the plane normal, so a segment
                // point with a signed distance above -r still has part of the box on the plane's
                // inner side.
                r = Mathf.Abs(Vector3.Dot(sExtent, frustumPlanes[i].normal))
                    + Mathf.Abs(Vector3.Dot(tExtent, frustumPlanes[i].normal));

                //test if two points are not in outer side
                q1ProjOnNormal = Vector3.Dot(frustumPlanes[i].normal, q1Clip) + frustumPlanes[i].distance;
                q2ProjOnNormal = Vector3.Dot(frustumPlanes[i].normal, q2Clip) + frustumPlanes[i].distance;

                //q1 and q2 are both at the outer side
                if (q1ProjOnNormal <= -r && q2ProjOnNormal <= -r)
                    return true;

                //q1 and q2 are both at the inner side
                if (q1ProjOnNormal >= -r && q2ProjOnNormal >= -r)
                    continue;

                // At the last plane a straddling segment is not cut further, so the box counts as
                // visible.
                if (i == 5)
                    return false;

                //clip the line
                e = Vector3.Dot(frustumPlanes[i].normal, (q1Clip - q2Clip));
                // t puts the cut point at a signed distance of exactly -r. With distances a at q1
                // and b at q2, t = (a + r) / (a − b), and a + t(b − a) = −r; for a = −3, b = 1, r
                // = 1 this gives t = 0.5, the midpoint.
                t = (r + q1ProjOnNormal) / e;

                // The endpoint on the outer side moves to the cut point, so later planes test only
                // the part of the segment that is still inside the earlier ones.
                if (q1ProjOnNormal < -r)
                {
                    q1Clip += t * (q2Clip - q1Clip);
                }
                else
                    q2Clip = q1Clip + t * (q2Clip - q1Clip);
            }

            return false;
        }

        /// <summary>
        /// In the editor during play, the B key toggles drawing of this object's renderer bounds in
        /// red and the main camera's far-plane pyramid in green, using Debug.DrawLine.
        /// </summary>
        void drawDebug()
        {
            if (!Application.isEditor || !Application.isPlaying)
                return;
            if (Input.GetKeyDown(KeyCode.B))
                inDebugMode = !inDebugMode;
            if (!inDebugMode)
                return;
            #region draw Bound

            Bounds bounds = gameObject.GetComponent<Renderer>().bounds;

            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;

            if (Application.isEditor)
            {
                // Corners 0–3 form the bottom face and 4–7 the top face, each in ring order, so
                // corner i + 4 lies above corner i.
                Vector3[] boundPoints = new Vector3[]{
                                            center + new Vector3(-extents.x, -extents.y, -extents.z),
                                            center + new Vector3(-extents.x, -extents.y, extents.z),
                                            center + new Vector3(extents.x, -extents.y, extents.z),
                                            center + new Vector3(extents.x, -extents.y, -extents.z),

                                            center + new Vector3(-extents.x, extents.y, -extents.z),
                                            center + new Vector3(-extents.x, extents.y, extents.z),
                                            center + new Vector3(extents.x, extents.y, extents.z),
                                            center + new Vector3(extents.x, extents.y, -extents.z),
                                        };

                for (int i = 0; i < 4; ++i)
                {
                    int startIdx = i;
                    int endidx = (i + 1) % 4;

                    Debug.DrawLine(boundPoints[startIdx], boundPoints[endidx], Color.red);
                }

                for (int i = 0; i < 4; ++i)
                {
                    int startIdx = i + 4;
                    // Wraps within the top ring, so corner 7 connects back to corner 4.
                    int endIdx = ((startIdx + 1) % 4) + 4;

                    Debug.DrawLine(boundPoints[startIdx], boundPoints[endIdx], Color.red);
                }

                for (int i = 0; i < 4; ++i)
                {
                    int startIdx = i;
                    int endidx = startIdx + 4;

                    Debug.DrawLine(boundPoints[startIdx], boundPoints[endidx], Color.red);
                }

                //Draw Frustum
                Vector3 farP00 = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, Camera.main.farClipPlane));
                Vector3 farP10 = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, Camera.main.farClipPlane));
                Vector3 farP11 = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, Camera.main.farClipPlane));
                Vector3 farP01 = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, Camera.main.farClipPlane));
                Vector3 eyePos = Camera.main.transform.position;

                // Edges run from the eye to the four far corners, then around the far rectangle.
                Debug.DrawLine(eyePos, farP00, Color.green);
                Debug.DrawLine(eyePos, farP10, Color.green);
                Debug.DrawLine(eyePos, farP11, Color.green);
                Debug.DrawLine(eyePos, farP01, Color.green);

                Debug.DrawLine(farP00, farP10, Color.green);
                Debug.DrawLine(farP10, farP11, Color.green);
                Debug.DrawLine(farP11, farP01, Color.green);
                Debug.DrawLine(farP01, farP00, Color.green);
            }

            #endregion
        }

        /// <summary>
        /// Computes planes from this instance's camera only if none have been computed this frame;
        /// otherwise every instance reuses the planes from the first caller's camera.
        /// </summary>
        void getFrustumPlane()
        {
            if (cullingCam && !frustumDirty)
            {
                frustumPlanes = GeometryUtility.CalculateFrustumPlanes(cullingCam);
                frustumDirty = true;
            }
        }
    }
}
