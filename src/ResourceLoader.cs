/*
 * Coroutine helpers for loading. LoadAsset downloads one URL with the given handler, mirrors
 * progress on an optional scrollbar, and calls back with the finished request, whose result the
 * caller must check. loadAssets reads each item under ResourceInstance.AssetRoot, one per frame,
 * into ResourceMap under the lower-cased object name, then calls back. Bundles go in as
 * AssetBundleItem and text files as their contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 资源加载：下载远程资源，把 AB 包和文本加载进 ResourceInstance.ResourceMap
/// </summary>
public class ResourceLoader : MonoBehaviour
{
    /// <summary>
    /// 下载一个地址，进度显示在 progress 上，完成后回调
    /// </summary>
    public IEnumerator LoadAsset(string url, DownloadHandler handler, Action<UnityWebRequest> callback, Scrollbar progress)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        request.downloadHandler = handler;
        UnityWebRequestAsyncOperation operation = request.SendWebRequest();
        while (!operation.isDone)
        {
            if (progress != null)
            {
                // downloadProgress runs from 0 to 1 and is copied to the scrollbar size once per
                // frame.
                progress.size = request.downloadProgress;
            }
            yield return null;
        }
        if (progress != null)
        {
            // Set to full and the callback run whether or not the request succeeded.
            progress.size = 1f;
        }
        callback(request);
    }

    /// <summary>
    /// 加载 AssetRoot 下的资源，完成后在之后的帧里回调
    /// </summary>
    public void loadAssets(AssetItem[] items, Action callback)
    {
        StartCoroutine(LoadAssetsAsync(items, callback));
    }

    IEnumerator LoadAssetsAsync(AssetItem[] items, Action callback)
    {
        ResourceInstance res = ResourceInstance.Instance;
        foreach (AssetItem item in items)
        {
            string path = res.AssetRoot + "/" + item.ObjName;
            if (item.type == ResourceEnum.ASSETBUNDLE)
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(path);
                // Lower-cased key, so lookups ignore the case of ObjName; a later item with the
                // same lower-cased name overwrites an earlier one.
                res.ResourceMap[item.ObjName.ToLower()] = new AssetBundleItem()
                {
                    Keys = new List<string>(bundle.GetAllAssetNames()),
                    OriginPath = path,
                    Source = bundle
                };
            }
            else
            {
                res.ResourceMap[item.ObjName.ToLower()] = File.ReadAllText(path);
            }
            // Yields after each item, so loading is spread over frames and the callback comes at
            // least one frame later.
            yield return null;
        }
        callback();
    }
}
