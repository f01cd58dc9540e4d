/*
 * Awake installs a DefaultShaderLoader as ShaderRuntime.loader and sets
 * ShaderRuntime.inGameRuntime.
 */
using UnityEngine;
using ShaderUtils;

/// <summary>
/// 游戏的启动：Driver.GameStart把它加到主摄像机上
/// </summary>
public class UMain : MonoBehaviour
{
    void Awake()
    {
        ShaderRuntime.loader = new DefaultShaderLoader();
        ShaderRuntime.inGameRuntime = true;
    }
}
