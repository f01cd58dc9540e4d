/*
 * Base for light probe lookups: subclasses add matching probe indices to result and can draw their
 * structure for debugging.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Shading.Runtime
{
    /// <summary>
    /// 光照探针的空间划分：查询某个球体范围内的探针（LightProbesManager.probePositions的索引）
    /// </summary>
    public abstract class LightProbesSpacePartition
    {
        public abstract bool GetLightProbes(Vector3 center, float radius, ref List<int> result);

        public abstract void DebugDraw();
    }
}
