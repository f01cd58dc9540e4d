/*
 * Scales a streak sprite by how closely the camera lines up with the light's mirrored direction,
 * and keeps the sprite facing the camera. Each LateUpdate takes the surface normal as the parent's
 * down direction and reflects the configured light direction off it. It then uses the cube of that
 * direction's dot product with the eye direction as a fraction of the starting scale.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
    public static class LightStreakEyeDependentSettings
    {
        public static bool enableStreakEyeDependent = true;
    }

    public class LightStreakEyeDependent : MonoBehaviour
    {
        [Range(-1f, 1f)]
        public float lightDirX = 0;
        [Range(-1f, 1f)]
        public float lightDirY = 0;
        [Range(-1f, 1f)]
        public float lightDirZ = 0;

        Camera camera;
        Vector3 originalScale = Vector3.one;
        Vector3 realNormal = Vector3.zero;

        // Use this for initialization
        void Start()
        {
            // Captured once; every later frame's scale is a fraction of this value.
            originalScale = this.gameObject.transform.localScale;
        }

        void OnBecameVisible()
        {
            if (!LightStreakEyeDependentSettings.enableStreakEyeDependent)
                return;

            enabled = true;
        }

        void OnBecameInvisible()
        {
            if (!LightStreakEyeDependentSettings.enableStreakEyeDependent)
                return;

            enabled = false;
        }
        // Update is called once per frame
        void LateUpdate()
        {
            if (!LightStreakEyeDependentSettings.enableStreakEyeDependent)
                return;

            if (this.gameObject.transform.parent != null)
            {
                realNormal = -this.gameObject.transform.parent.up;
                realNormal.Normalize();
            }

            if (camera == null)
            {
                camera = Camera.main;
                if (camera == null)
                    camera = Camera.current;
            }

            if (camera == null)
                return;

            Vector3 eyeVector = camera.transform.position - this.gameObject.transform.position;
            eyeVector.Normalize();

            Vector3 lightWS = new Vector3(lightDirX, lightDirY, lightDirZ);
            lightWS.Normalize();
            // The reflection applies only when the light points along the normal; otherwise
            // Clamp01 yields 0 and the direction is unchanged. With no parent the normal stays
            // zero, so the direction is used as given.
            Vector3 lightReflectDirWS = lightWS - 2.0f * realNormal * Mathf.Clamp01(Vector3.Dot(lightWS, realNormal));

            float dotProduct = Vector3.Dot(eyeVector, lightReflectDirWS);

            // Below 0.2 the streak is hidden; above it, the cube gives a steep rise, so 0.5
            // becomes 0.125 of the original scale and 1 the full scale.
            if (dotProduct < 0.2f)
                dotProduct = 0.0f;

            this.gameObject.transform.localScale = dotProduct * dotProduct * dotProduct * originalScale;
            // Pointing forward at the camera keeps the sprite facing the viewer.
            this.gameObject.transform.forward = eyeVector;
        }

        void OnDrawGizmos()
        {
            Gizmos.color = new Color(0.2f, 0.3f, 3f, 0.35f);
            Gizmos.matrix = transform.localToWorldMatrix;
        }
    }
}
