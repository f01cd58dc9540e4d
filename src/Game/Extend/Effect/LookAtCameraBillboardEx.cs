/*
 * Faces the main camera each LateUpdate and then tips the object so that its local up side, not
 * its forward side, points at the camera. Start caches both transforms, and OnEnable reruns it.
 */
using UnityEngine;

namespace Game.Extend.Effect
{
    public class LookAtCameraBillboardEx : MonoBehaviour
    {
        Transform mTrans;
        Transform mainCamTransform;

        void Start()
        {
            mTrans = transform;
            mainCamTransform = Camera.main.transform;
        }

        void LateUpdate()
        {
            if (mTrans != null)
            {
                mTrans.LookAt(mainCamTransform, Vector3.up);
                // Rotating +90 degrees about the right axis carries local up onto the previous
                // forward direction, which points at the camera.
                mTrans.Rotate(mTrans.right, 90.0f, Space.World);
            }
        }

        void OnEnable()
        {
            Start();
        }
    }
}
