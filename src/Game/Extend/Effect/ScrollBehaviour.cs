/*
 * Scrolls one texture of one of this renderer's materials. Each LateUpdate it adds uvAnimationRate
 * times frame time to an offset, so a rate of (1, 0) moves one full texture width per second along
 * U.
 */
using UnityEngine;

namespace Game.Extend.Effect
{
    public class ScrollBehaviour : MonoBehaviour
    {
        public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
        public string textureName = "_MainTex";
        public int materialIndex = 0;

        Vector2 uvOffset = Vector2.zero;

        void LateUpdate()
        {
            // The offset keeps growing while the renderer is disabled, so the texture resumes at
            // the position it would have reached.
            uvOffset += (uvAnimationRate * Time.deltaTime);
            Renderer rendererComponent = GetComponent<Renderer>();

            if (rendererComponent.enabled)
            {
                rendererComponent.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
            }
        }
    }
}
