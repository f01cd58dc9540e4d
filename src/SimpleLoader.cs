using System;
using System.Collections;
using Plugins.Utils;
using UnityEngine;

public class SimpleLoader 
{
    public delegate void OnLoaded(UnityEngine.Object obj, WWW www);
    public delegate void OnLoadFailed(string msg);
	public delegate void OnProgress(float progress);

	/// <summary>
	/// AssetBundle加载文件，以File的形式加载
	/// </summary>
	/// <param name="filePath">ab文件名</param>
	/// <param name="onLoaded"></param>
	/// <param name="onFailed"></param>
	/// <param name="onProgress"></param>
	/// <param name="isFindInPersistentDataPath">true为搜索dataPath和streamingAssetsPath，false只搜索streamingAssetsPath</param>
	/// <returns></returns>
	public IEnumerator Load(string filePath, OnLoaded onLoaded = null, OnLoadFailed onFailed = null, OnProgress onProgress = null, bool isFindInPersistentDataPath = true)
	{
		string fileRealPath = null;
		
		if (isFindInPersistentDataPath)
		{
			fileRealPath = PathUtils.ToABResFilePathForWWW(filePath);
		}
		else
		{
			var pathInStreamingAssetsPath = string.Format("{0}/{1}", Application.streamingAssetsPath, filePath);
			fileRealPath = PathUtils.TranFilePathForWWW_AtStreamingAssetsPath(pathInStreamingAssetsPath);
		}
		
		var www = new WWW(fileRealPath);
		if (onProgress == null)
        {
			// Yielding the WWW makes Unity resume this coroutine once the request is done.
			yield return www;
        }
		else
		{//有访问文件进度回调的话，需要这样轮询一下才得到
			while (true)
			{
				// The loop exits as soon as isDone is true, so onProgress never receives the final
				// progress value.
				if (www.isDone) break;
				else
				{
					onProgress(www.progress);
				}
				yield return null;
			}
		}
		
		if (string.IsNullOrEmpty(www.error))
		{
			Plugins.Utils.SimpleLogger.instance.Info(@"加载成功，url：{0}", fileRealPath);
			
			if (onLoaded != null)
            {
                if (null != www.assetBundle)
                {
                    // Only the bundle's main asset is passed on, and it is fetched before the
                    // bundle is unloaded below.
                    var main = www.assetBundle.GetMainAsset();
                    onLoaded(main, www);
                }
                else
                    onLoaded(null, www);
            }

            if (null != www.assetBundle)
                www.assetBundle.Unload(false);

			// onLoaded must not keep using www after it returns, because the WWW is disposed here.
			www.Dispose();
		}
		else
		{
			Plugins.Utils.SimpleLogger.instance.Error(@"加载失败，url：{0}，错误信息：{1}", fileRealPath, www.error);
			if (onFailed != null)
				onFailed(www.error);
			www.Dispose();
		}
		// Ends the coroutine with true whether the load succeeded or failed.
		yield return true;
	}

	private SimpleLoader() {}
	private static readonly SimpleLoader _instance = new SimpleLoader();
	public static SimpleLoader instance
	{
		get { return _instance; }
	}
}
