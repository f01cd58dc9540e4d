/*
 * Turns the object only around the vertical axis to face the main camera, in LateUpdate so it uses
 * the camera's final position for the frame. OnEnable re-caches the camera when the object is
 * enabled again.
 */
using UnityEngine;

namespace Game.Extend.Effect
{
    // 面向相机的特效，但不包括Y轴；
    public class LookAtCameraBillBoardY : MonoBehaviour
    {
        Transform mTrans;
        Transform mainCamTransform;

        void Start()
        {
            mainCamTransform = Camera.main.transform;
            mTrans = transform;
        }

        void LateUpdate()
        {
            if (mTrans != null)
            {              
                Vector3 dirNoY = mainCamTransform.position - transform.position;
                // Example: camera at (4, 10, 6) and object at (0, 2, 0) give dirNoY (0, 8, 0) and
                // target (4, 2, 6), level with the object, so it never tilts.
                dirNoY.x = dirNoY.z = 0;
                mTrans.LookAt(mainCamTransform.position - dirNoY);
            }
        }

        void OnEnable()
        {
            Start();
        }
    }
}
