/*
 * Writes render-queue values into this renderer's shared materials at Start. queue goes to the
 * first material. Each entry of queues then overwrites the matching material slot, stopping at the
 * shorter array.
 */
using UnityEngine;

namespace Game.Extend.Effect
{
    [RequireComponent(typeof(Renderer))]
    [AddComponentMenu("Effects/SetRenderQueue")]
    public class SetRenderQueue : MonoBehaviour
    {
        public int queue = 1;
        public int[] queues;

        protected void Start()
        {
            Renderer r = GetComponent<Renderer>();
            // A null queues array skips both assignments, including the single queue value.
            if (!r || !r.sharedMaterial || queues == null)
                return;

            r.sharedMaterial.renderQueue = queue;
            // An entry at index 0 replaces the value just written from queue.
            for (int i = 0; i < queues.Length && i < r.sharedMaterials.Length; i++)
                r.sharedMaterials[i].renderQueue = queues[i];
        }
        private void OnEnable()
          {
            Start();

        }
    }
}
