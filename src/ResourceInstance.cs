using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class ResourceItem
{
    public ResourceEnum Type; //资源类型

    public string Path; //加载地址,如果是assetBundle加载,为相对地址; 本地加载为完整地址
}

/// <summary>
/// Keeps an opened AssetBundle together with its source path and the keys it contains.
/// </summary>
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
