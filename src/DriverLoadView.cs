/*
 * Keeps one loading view object alive across scene loads and writes the progress value into its
 * ProgInfo text label. Init must run before SetParent, which reads the view object without a null
 * check, and Dispose destroys that object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Loading view that shows the loading progress.
/// </summary>
public class DriverLoadView
{
    private GameObject _viewGO;
    private Text _progInfoLab;
    private float _progress;

    private DriverLoadView() {}
    private static readonly DriverLoadView _instance = new DriverLoadView();
    public static DriverLoadView instance { get { return _instance; } }

    public float progress { get { return _progress; } }

    public void Init(GameObject viewGO)
    {
        // Passing null or the view already held changes nothing.
        if (null == viewGO || viewGO == _viewGO)
        {
            return;
        }
        if (null != _viewGO)
        {
            UnityEngine.Object.Destroy(_viewGO);
            _viewGO = null;
        }
        _viewGO = viewGO;
        UnityEngine.Object.DontDestroyOnLoad(_viewGO);

        // A child named ProgInfo with a Text component must exist, or this line throws.
        _progInfoLab = viewGO.transform.Find("ProgInfo").GetComponent<Text>();
    }

    public void SetParent(Transform p)
    {
        _viewGO.transform.SetParent(p, false);
        _viewGO.transform.localPosition = Vector3.zero;
        _viewGO.transform.localEulerAngles = Vector3.zero;
        _viewGO.transform.localScale = Vector3.one;
    }

    public void UpdateProgress(float progress)
    {
        _progress = progress;
        if (_progInfoLab != null)
        {
            // The value is printed as given, not scaled, so 45.678 shows as 45.68%.
            _progInfoLab.text = string.Format("{0:F2}%", _progress);
        }
    }

    public void Dispose()
    {
        if (null != _viewGO)
        {
            UnityEngine.Object.Destroy(_viewGO);
            _viewGO = null;
        }
    }
}
