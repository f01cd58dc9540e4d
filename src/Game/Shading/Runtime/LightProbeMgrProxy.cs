/*
 * Scene hook that builds the manager's probe data at play start or on demand, restores the baked
 * probe coefficients when destroyed, and can draw the space partition each frame. OnLevelStart
 * receives sp by reference and creates it when null.
 */
using UnityEngine;

namespace Game.Shading.Runtime
{
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    public class LightProbeMgrProxy : MonoBehaviour
    {
        public LightProbesSPVoxel sp;
        public bool debugDrawPartition;

        void Start()
        {
            //if this is editor, do nothing
            if (Application.isEditor && !Application.isPlaying)
                return;

            Debug.Log("LightProbeMgrProxy : Start");

            _generateProbeData();
        }
        void Awake()
        {
        }

        void OnDestroy()
        {
            Debug.Log("LightProbeMgrProxy : OnDestroy");
            _resetLightProbe();
        }

        void Update()
        {
            if (sp != null && debugDrawPartition)
                sp.DebugDraw();
        }

        /// <summary>
        /// Unlike Start, this has no edit-mode guard, so it can build probe data outside play.
        /// </summary>
        public void GenerateData()
        {
            Debug.Log("LightProbeMgrProxy : GenerateData");

            _generateProbeData();
        }

        void _generateProbeData()
        {
            LightProbesManager.OnLevelStart(ref sp);
        }

        void _resetLightProbe()
        {
            LightProbesManager.ResetLightProbe();
        }

    }
}
