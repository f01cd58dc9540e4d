/*
 * Makes this object's local scale follow its parent's world scale. Start multiplies the local
 * scale it finds, component by component, by the parent's lossyScale, and Update repeats this
 * whenever that lossyScale changes.
 */
using UnityEngine;

public class ParticleSystemScale : MonoBehaviour {

    private GameObject  myParent;
    /// <summary>
    /// Starts at one, so a parent whose lossyScale is already one at Start causes no change until
    /// it differs.
    /// </summary>
    private Vector3     parentLossyScale = Vector3.one;     // 父物体的强制缩放值
    private Vector3     initialeScale = Vector3.one;        // 原始缩放值

    private void Awake() {
        if (null != this.transform.parent) {
            this.myParent = this.transform.parent.gameObject;
        }
    }

	/// <summary>
    /// 内置回调函数：游戏开始后第一次
    /// </summary>
	void Start () {
        // 记录原始缩放值
        this.initialeScale = this.transform.localScale;

        // 判断父物体强制缩放值的变化
        if( null != this.myParent && this.parentLossyScale != myParent.transform.lossyScale) {
            this.parentLossyScale = myParent.transform.lossyScale;              // 记录新值
            // For example, an initial scale of (1, 2, 1) under a parent lossyScale of (2, 2, 2)
            // gives (2, 4, 2).
            this.transform.localScale = new Vector3(this.initialeScale.x * this.parentLossyScale.x,     // 更新本地值（考虑自身缩放）
                this.initialeScale.y * this.parentLossyScale.y, this.initialeScale.z * this.parentLossyScale.z);
        }
    }
	
	/// <summary>
    /// 内置回调函数：每帧更新
    /// </summary>
	void Update () {
        if (null != this.myParent && this.parentLossyScale != myParent.transform.lossyScale) {
            this.parentLossyScale = myParent.transform.lossyScale;          // 记录新值
            // 考虑自身缩放
            Vector3 newLocalScale = new Vector3(this.initialeScale.x * this.parentLossyScale.x,
                this.initialeScale.y * this.parentLossyScale.y, this.initialeScale.z * this.parentLossyScale.z);

            this.transform.localScale = newLocalScale;                      // 更新本地值
        }
	}
}
