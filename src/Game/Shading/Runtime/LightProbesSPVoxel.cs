/*
 * Speeds up sphere queries over LightProbesManager.probePositions by putting probe indices into
 * cubes whose side is voxelSize. Build must run before GetLightProbes, and again after the probe
 * list or voxelSize changes, because the stored keys come from the positions and the size at build
 * time. A query visits every voxel its bounding cube touches, then keeps only the probes within
 * the exact radius.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Shading.Runtime
{
    /// <summary>
    /// 体素划分：每个体素记录落在其中的探针，关卡开始时由LightProbesManager.probePositions建立
    /// </summary>
    [System.Serializable]
    public class LightProbesSPVoxel : LightProbesSpacePartition
    {
        public float voxelSize = 4.0f;

        private Dictionary<Vector3, List<int>> _voxels;

        //体素的整数坐标
        private Vector3 ToVoxel(Vector3 pos)
        {
            // Floors each axis: with voxelSize 4, x = -0.5 gives -1 and x = 7.9 gives 1.
            return new Vector3(Mathf.FloorToInt(pos.x / voxelSize), Mathf.FloorToInt(pos.y / voxelSize), Mathf.FloorToInt(pos.z / voxelSize));
        }

        public void Build()
        {
            // Replaces any earlier map; a null probe list leaves it empty.
            _voxels = new Dictionary<Vector3, List<int>>();
            List<Vector3> positions = LightProbesManager.probePositions;
            for (int i = 0; positions != null && i < positions.Count; ++i)
            {
                Vector3 key = ToVoxel(positions[i]);
                List<int> list;
                if (!_voxels.TryGetValue(key, out list))
                {
                    list = new List<int>();
                    _voxels.Add(key, list);
                }
                list.Add(i);
            }
        }

        public override bool GetLightProbes(Vector3 center, float radius, ref List<int> result)
        {
            if (result == null)
                result = new List<int>();

            List<Vector3> positions = LightProbesManager.probePositions;
            Vector3 min = ToVoxel(center - Vector3.one * radius);
            Vector3 max = ToVoxel(center + Vector3.one * radius);
            // Earlier contents of result are kept; the return value tells only whether this call
            // added any index.
            int count = result.Count;
            for (float x = min.x; x <= max.x; ++x)
                for (float y = min.y; y <= max.y; ++y)
                    for (float z = min.z; z <= max.z; ++z)
                    {
                        List<int> list;
                        if (!_voxels.TryGetValue(new Vector3(x, y, z), out list))
                            continue;
                        foreach (int idx in list)
                        {
                            // Drops probes that sit in touched voxels but lie outside the sphere;
                            // a probe exactly at the radius is kept.
                            if ((positions[idx] - center).sqrMagnitude <= radius * radius)
                                result.Add(idx);
                        }
                    }
            return result.Count > count;
        }

        public override void DebugDraw()
        {
            if (_voxels == null)
                return;
            Vector3 size = Vector3.one * voxelSize;
            foreach (Vector3 voxel in _voxels.Keys)
            {
                // The voxel key times the size gives the cube's lower world corner; the line drawn
                // is the cube's diagonal.
                Vector3 min = voxel * voxelSize;
                Debug.DrawLine(min, min + size, new Color(1.0f, 1.0f, 0.0f));
            }
        }
    }
}
