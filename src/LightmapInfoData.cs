/*
 * Stores a lightmap index and scale-offset and writes them onto the assigned renderer in Awake.
 * Two context-menu commands print the live values and reapply the stored ones.
 */
using UnityEngine;

/// <summary>
/// 用于存储 Lightmap 相关数据
/// </summary>
public class LightmapInfoData : MonoBehaviour {

    public Renderer renderer;

    public int lightmapIndex = 65535;
    public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);

    void Awake () {
	    // Without an assigned renderer, nothing is applied.
	    if(null != renderer) {
            renderer.lightmapIndex = this.lightmapIndex;
            renderer.lightmapScaleOffset = this.lightmapScaleOffset;
        }
	}

    [ContextMenu("打印lightmap信息")]
    void PrintLightmapInfo() {
        // Reads the Renderer on this GameObject, not the renderer field, so the printed values can
        // belong to a different renderer.
        Renderer r = this.gameObject.GetComponent<Renderer>();
        Debug.LogWarningFormat("lightmapIndex: {0}, lightmapScaleOffset: ({1:0.00000000}, {2:0.00000000}, {3:0.00000000}, {4:0.00000000})", 
            r.lightmapIndex, r.lightmapScaleOffset.x, r.lightmapScaleOffset.y, r.lightmapScaleOffset.z, r.lightmapScaleOffset.w);
    }

    [ContextMenu("应用当前值")]
    void ApplyLightmapInfo()
    {
        this.renderer.lightmapIndex = this.lightmapIndex;
        this.renderer.lightmapScaleOffset = this.lightmapScaleOffset;
    }
}
