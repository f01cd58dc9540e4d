using System.Collections.Generic;
using UnityEngine;

namespace Game.Shading.Runtime
{
    /// <summary>
    /// 体素划分：每个体素记录落在其中的探针
    /// </summary>
    [System.Serializable]
    public class LightProbesSPVoxel : LightProbesSpacePartition
    {
        public float voxelSize = 4.0f;

        private Dictionary<(int, int, int), List<int>> _voxels;
        private List<Vector3> _builtFrom;
        private int _builtCount;

        private (int, int, int) ToVoxel(Vector3 pos)
        {
            return (Mathf.FloorToInt(pos.x / voxelSize), Mathf.FloorToInt(pos.y / voxelSize), Mathf.FloorToInt(pos.z / voxelSize));
        }

        public void Build()
        {
            _voxels = new Dictionary<(int, int, int), List<int>>();
            List<Vector3> positions = _builtFrom = LightProbesManager.probePositions;
            _builtCount = positions != null ? positions.Count : 0;
            for (int i = 0; positions != null && i < positions.Count; ++i)
            {
                var key = ToVoxel(positions[i]);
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
            List<Vector3> positions = LightProbesManager.probePositions;
            // 探针列表换了或变了数量时重建
            if (_voxels == null || _builtFrom != positions || _builtCount != (positions != null ? positions.Count : 0))
                Build();
            if (result == null)
                result = new List<int>();

            var (minX, minY, minZ) = ToVoxel(center - Vector3.one * radius);
            var (maxX, maxY, maxZ) = ToVoxel(center + Vector3.one * radius);
            int count = result.Count;
            for (int x = minX; x <= maxX; ++x)
                for (int y = minY; y <= maxY; ++y)
                    for (int z = minZ; z <= maxZ; ++z)
                    {
                        List<int> list;
                        if (!_voxels.TryGetValue((x, y, z), out list))
                            continue;
                        foreach (int idx in list)
                        {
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
            foreach (var (x, y, z) in _voxels.Keys)
            {
                Vector3 min = new Vector3(x, y, z) * voxelSize;
                Debug.DrawLine(min, min + size, new Color(1.0f, 1.0f, 0.0f));
            }
        }
    }
}
