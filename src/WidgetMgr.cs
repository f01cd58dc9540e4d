using System.Collections.Generic;
using Plugins.XG;
using UnityEngine;
using UnityEngine.UI;
using XG;

public class WidgetMgr : MonoBehaviour {

    /// <summary>
    /// 记录从 CanvasRoot 中通过 Canvas 分离出的子物体
    /// </summary>
    public List<Transform> widgets = new List<Transform>();
}
