/*
 * Points the object's forward axis straight at the main camera every LateUpdate, in edit mode as
 * well as play mode. Start caches both transforms, and OnEnable reruns it so an object enabled
 * again picks up the current main camera.
 */
using UnityEngine;

namespace Game.Extend.Effect
{
    [ExecuteInEditMode]
    // Note: must set parent transform to the target.position in editmode
    public class LookAtCameraBillboard : MonoBehaviour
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

                mTrans.LookAt(mainCamTransform);
            }
        }

        void OnEnable()
        {
            Start();
        }
    }
}
