// Stand-in for the platform SDK's bridge (SDKProxy): a plain replacement, no platform SDK behind it.
// The host turns the SDK on and sets the version code and the result of checkAppVersion; showConfirm reads the choice from standard input.
using System;
using UnityEngine;

public enum CheckAppVersionResult
{
    Good = 0,
    NoSDCard,
    OnCancelForceUpdate,
    OnCheckVersionFailure,
    OnForceUpdateLoading,
    OnNetError,
    OnException,
    OnInReview,
    OnCanelNormalUpdate,
}

public class SDKProxy
{
    public delegate void callback();

    public static readonly SDKProxy instance = new SDKProxy();

    // Set by the host.
    public bool sdkEnabled;
    public int versionCode = 1;
    public CheckAppVersionResult checkAppVersionResult = CheckAppVersionResult.Good;

    private string _callbackObjName;
    private callback _onOk;
    private callback _onCancel;

    public bool isSDKEnabled()
    {
        return sdkEnabled;
    }

    public string getVersionName()
    {
        return Application.version;
    }

    public int getVersionCode()
    {
        return versionCode;
    }

    public void setDefaultCallbackGameObj(string name)
    {
        _callbackObjName = name;
    }

    public void checkAppVersion()
    {
        Answer("callback_checkAppVersion", ((int)checkAppVersionResult).ToString());
    }

    public void showConfirm(string title, string content, string okText, string cancelText, callback onOk, callback onCancel)
    {
        _onOk = onOk;
        _onCancel = onCancel;
        Console.WriteLine("[{0}] {1}\n  1) {2}\n  2) {3}", title, content, okText, cancelText);
        string line = Console.In.ReadLine();
        Answer("callback_showConfirm", line != null && line.Trim() == "1" ? "1" : "2");
    }

    public void callback_showConfirm(string data)
    {
        callback chosen = data == "1" ? _onOk : _onCancel;
        _onOk = _onCancel = null;
        if (chosen != null)
        {
            chosen();
        }
    }

    public void exit()
    {
        Application.Quit();
    }

    private void Answer(string method, string data)
    {
        GameObject go = GameObject.Find(_callbackObjName);
        if (go != null)
        {
            go.SendMessage(method, data);
        }
    }
}
