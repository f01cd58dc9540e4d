/*
 * Fades a camera-facing streak out when its position leaves the screen or is blocked from the main
 * camera, and back in when clear. While the streak is visible, a coroutine runs the occlusion test
 * every rayTestIntervalTime seconds and only records a new fade target. LateUpdate turns the
 * sprite toward the camera and moves its scale toward that target over fadeTime.
 */
using System.Collections;
using UnityEngine;

namespace Game.Shading.Runtime
{
    public static class LightStreakSettings
    {
        public static bool enableStreak = true;
        public static float rayTestIntervalTime = 0.1f;
        /// <summary>
        /// If no layer has this name, NameToLayer returns -1 and C# masks the shift count, giving
        /// the bit for layer 31.
        /// </summary>
        public static int lightStreakOccluderMask = 1 << LayerMask.NameToLayer("LightStreakOccluder");
    }

    [ExecuteInEditMode]
    public class LightStreakOcclusion : MonoBehaviour
    {
        public static bool enableStreak = true;

        Vector3 originalScale = Vector3.one;
        Vector3 startScale = Vector3.one;
        Vector3 targetScale = Vector3.zero;
        public float fadeTime = 0.5f;
        float fadingT = 0;
        /// <summary>
        /// 0 before any fade, -1 while fading out or hidden, 1 while fading in or shown; a new fade
        /// starts only when the occlusion result disagrees with this sign.
        /// </summary>
        int state = 0;

        // Use this for initialization
        void Start()
        {
            originalScale = startScale = this.gameObject.transform.localScale;
        }

        void OnBecameVisible()
        {
            if (!LightStreakSettings.enableStreak)
                return;

            enabled = true;
            // The coroutine is started and stopped by name, so the string must match the method
            // name.
            StartCoroutine("startTestOcclusion", LightStreakSettings.rayTestIntervalTime);
        }

        void OnBecameInvisible()
        {
            if (!LightStreakSettings.enableStreak)
                return;

            enabled = false;
            StopCoroutine("startTestOcclusion");
        }

        IEnumerator startTestOcclusion(float waitTime)
        {
            while (true)
            {
                doTestOcclusion();

                yield return new WaitForSeconds(waitTime);
            }
        }

        void doTestOcclusion()
        {
            if (!LightStreakSettings.enableStreak)
            {
                enabled = false;
                return;
            }

            bool isOccluded = false;

            Vector3 screenPos = Camera.main.WorldToScreenPoint(this.gameObject.transform.position);
            // A position outside the camera's pixel rectangle counts as occluded, and no ray is
            // cast.
            isOccluded = screenPos.x < 0 || screenPos.x > Camera.main.pixelWidth || screenPos.y < 0 || screenPos.y > Camera.main.pixelHeight;

            if (!isOccluded)
            {
                // The ray starts at the streak and heads toward the camera for up to 500 units,
                // hitting only colliders on the occluder layer mask.
                isOccluded = Physics.Raycast(this.gameObject.transform.position, Camera.main.transform.position - this.gameObject.transform.position,
                    500, LightStreakSettings.lightStreakOccluderMask);
            }
            if (isOccluded && state >= 0)
            {
                state = -1;
                fadingT = 0;
                // Fading starts from the current scale, so a change in the middle of a fade
                // reverses smoothly rather than jumping.
                startScale = this.gameObject.transform.localScale;
                targetScale = Vector3.zero;
            }
            else if (!isOccluded && state < 0)
            {
                state = 1;
                fadingT = 0;
                startScale = this.gameObject.transform.localScale;
                targetScale = originalScale;
            }
        }

        // Update is called once per frame
        void LateUpdate()
        {
            if (Camera.main == null)
                return;

            //make streak face the camera
            Vector3 eyeVector = Camera.main.transform.position - this.gameObject.transform.position;
            eyeVector.Normalize();
            // Facing the camera runs even when streaks are switched off globally.
            this.gameObject.transform.forward = eyeVector;

            if (!LightStreakSettings.enableStreak)
                return;

            //handle the lightstreak dis-appearing effect
            if (fadingT < fadeTime)
            {
                if (state == -1 || state == 1)
                {
                    fadingT = fadingT + Time.deltaTime;
                    float t = fadingT / fadeTime;
                    if (t > 1.0f)
                    {
                        fadingT = fadeTime;
                        t = 1.0f;
                    }

                    // Linear interpolation: with fadeTime 0.5 and 0.1 s frames, t rises by 0.2 per
                    // frame, so a scale of 2 shrinking to 0 reads 1.6, 1.2 and so on, reaching 0
                    // after five frames. fadingT then equals fadeTime and the scale stays put
                    // until the next state change resets it.
                    this.gameObject.transform.localScale = (targetScale - startScale) * t + startScale;
                }
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = new Color(0.2f, 0.3f, 3f, 0.35f);
            Gizmos.matrix = transform.localToWorldMatrix;
        }
    }
}
