/*
 * Keeps a list of the CanvasDepthVO components under this object, either rebuilt from the whole
 * hierarchy or appended one at a time.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Canvas深度值列表（该类挂在 UIModule 下）
/// </summary>
public class CanvasDepthVOList : MonoBehaviour
{

    /// <summary>
    /// UIModule下的CanvasDepthVO组件列表
    /// </summary>
    public List<CanvasDepthVO> list = new List<CanvasDepthVO>();

    public void UpdateCanvasDepthVOList() {
        // Passing true includes inactive children, the search also covers this object itself, and
        // the old list is replaced rather than merged.
        CanvasDepthVO[] targetArray = this.gameObject.GetComponentsInChildren<CanvasDepthVO>(true);
        if (targetArray != null && targetArray.Length > 0) {
            this.list = new List<CanvasDepthVO>(targetArray);
        } else {
            this.list = new List<CanvasDepthVO>();
        }
    }

    public void AddToCanvasDepthVOList(CanvasDepthVO canvasDepthVO) {
        this.list.Add(canvasDepthVO);
    }

}
