/*
 * Plain data holder whose single string field starts empty until other code assigns it.
 */
using UnityEngine;

internal class DriverConf
{
    public string lastVersionName = string.Empty;       //EX：上一次启动使用的版本名
}
