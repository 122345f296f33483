/*
 * Resolves resource keys to content. DescribeMap, filled from a describe JSON, gives each key a
 * type and path, and ResourceMap holds loaded content under lowercase paths. Text keys are looked
 * up in ResourceMap directly, while other types are searched for in every loaded asset bundle
 * whose key list has the path. ResourceMap has to be filled before Load can find anything.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class ResourceItem
{
    public ResourceEnum Type; //资源类型

    public string Path; //加载地址,如果是assetBundle加载,为相对地址; 本地加载为完整地址
}

public class AssetBundleItem
{
    public List<string> Keys; //资源所有key的集合
    public string OriginPath; //资源源文件包地址
    public AssetBundle Source; //AB资源包对象
}

public class AssetItem
{
    public ResourceEnum type; // 资源类型

    public string ObjName; // 里面内容的名字
}

/// <summary>
/// 资源管理：ResourceMap 存已加载的资源(按小写名)，ResDescribe.json 描述每个资源 key 在哪里
/// </summary>
public class ResourceInstance
{
    private static ResourceInstance _instance;

    public static ResourceInstance Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ResourceInstance();
            }
            return _instance;
        }
    }

    //资源根目录
    public string AssetRoot
    {
        get { return Application.persistentDataPath + "/Game"; }
    }

    //已加载资源: 文本为 string，AB 包为 AssetBundleItem
    public Dictionary<string, object> ResourceMap = new Dictionary<string, object>();

    //资源描述: key -> 资源位置
    public Dictionary<string, ResourceItem> DescribeMap = new Dictionary<string, ResourceItem>();

    public void loadDescribeJson(string json)
    {
        // Replaces the map wholesale, so keys from an earlier call are dropped; Type goes through
        // LitJson's int cast.
        DescribeMap = new Dictionary<string, ResourceItem>();
        LitJson.JsonData data = LitJson.JsonMapper.ToObject(json);
        foreach (string key in data.Keys)
        {
            DescribeMap.Add(key, new ResourceItem()
            {
                Type = (ResourceEnum)(int)data[key]["Type"],
                Path = data[key]["Path"].ToString()
            });
        }
    }

    /// <summary>
    /// 按 key 取资源: AB 包里的为 TextAsset / Texture2D，文本为 string
    /// </summary>
    public object Load(string key)
    {
        if (!DescribeMap.ContainsKey(key))
        {
            Debug.LogError("ResourceInstance Load Error.No resource key:" + key);
            return null;
        }
        ResourceItem item = DescribeMap[key];
        // Lowercased, so ResourceMap keys and bundle key lists must be lowercase: "Cfg/Dialogue"
        // is looked up as "cfg/dialogue".
        string path = item.Path.ToLower();
        if (item.Type == ResourceEnum.TEXT)
        {
            return ResourceMap.ContainsKey(path) ? ResourceMap[path] : null;
        }
        // The first bundle in enumeration order that lists the path wins.
        foreach (object res in ResourceMap.Values)
        {
            AssetBundleItem bundle = res as AssetBundleItem;
            if (bundle != null && bundle.Keys.Contains(path))
            {
                return bundle.Source.LoadAsset(path);
            }
        }
        Debug.LogError("ResourceInstance Load Error.No asset:" + path);
        return null;
    }

    public T Load<T>(string key) where T : class
    {
        // The as-cast yields null instead of throwing when the asset isn't a T.
        return Load(key) as T;
    }
}
