using UnityEngine;

/// <summary>
/// 深度管理脚本挂在 UIModule 下的 N 个子级上
/// </summary>
public class CanvasDepthVO : MonoBehaviour
{
    
    /// <summary>
    /// 是否具有Canvas层级
    /// </summary>
    public bool isUI;

    /// <summary>
    /// 勾选了isUI后，判断是否具有RectMask2D组件
    /// </summary>
    public bool isClip;

    /// <summary>
    /// isUI下的层级
    /// </summary>
    public int order = int.MinValue;

}
