/*
 * Builds one RawImage object when the class is first used and keeps it across scene loads as a
 * background. SetBG assigns a texture and stretches the image over its parent, and SetParent moves
 * it under a UI root behind its siblings.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player puts this view on the UIRoot as the background of game.
/// </summary>
public class DriverLoadingBG
{
    private GameObject _go;
    private RawImage _uiTex;

    private DriverLoadingBG()
    {
        _go = new GameObject("DriverLoadingBG");
        _uiTex = _go.AddComponent<RawImage>();

        Object.DontDestroyOnLoad(_go);
    }
    private static readonly DriverLoadingBG _instance = new DriverLoadingBG();
    public static DriverLoadingBG instance { get { return _instance; } }

    public void SetParent(Transform parent)
    {
        if (null == _go)
        {
            return;
        }
        _go.transform.SetParent(parent);
        _go.transform.localPosition = Vector3.zero;
        _go.transform.localRotation = Quaternion.identity;
        _go.transform.localScale = Vector3.one;

        // Earlier siblings are drawn first, so the first child sits behind the rest of the UI.
        _go.transform.SetAsFirstSibling();
    }

    public void SetBG(Texture bg)
    {
        _uiTex.texture = bg;
        UpdateBGSize();
    }

    public void UpdateBGSize()
    {
        if (null == _uiTex.texture)
        {
            return;
        }
        // Anchors spanning 0 to 1 with a zero size delta make the rect fill its parent exactly.
        _uiTex.rectTransform.anchorMin = Vector2.zero;
        _uiTex.rectTransform.anchorMax = Vector2.one;
        _uiTex.rectTransform.anchoredPosition = Vector3.zero;
        _uiTex.rectTransform.sizeDelta = Vector2.zero;
    }

    public void Dispose()
    {
        if (null != _uiTex.texture)
        {
            Resources.UnloadAsset(_uiTex.texture);
        }
        Object.Destroy(_go);
    }
}
