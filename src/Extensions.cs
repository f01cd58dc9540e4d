/*
 * Adds a helper that returns the main asset of an AssetBundle, or else loads the first name from
 * GetAllAssetNames.
 */
using System;
using UnityEngine;

/// <summary>
/// 扩展
/// </summary>
public static class Extensions
{
    /// <summary>
    /// 加载 ab 中 资源
    /// </summary>
    /// <param name="ab"></param>
    /// <returns></returns>
    public static UnityEngine.Object GetMainAsset(this UnityEngine.AssetBundle ab)
    {
        if (null == ab) { return null; }
        UnityEngine.Object o = ab.mainAsset;
        if (null != o) { return o; }
        // A null bundle, or one with neither a main asset nor any names, yields null.
        string[] assetNames = ab.GetAllAssetNames();
        if (null != assetNames && assetNames.Length > 0)
        {
            string firstAssetName = assetNames[0];
            return ab.LoadAsset(firstAssetName);
        }
        return null;
    }
}
