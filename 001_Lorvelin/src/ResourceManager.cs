using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset cache in front of Resources, filled by the CDN update. Nothing is downloaded here, so
/// GetAssetDirectly answers null for the data files and their loaders read the bundled copy.
/// </summary>
public class ResourceManager : MonoSingleton<ResourceManager>
{
    private readonly Dictionary<string, object> cache = new Dictionary<string, object>();

    /// <summary>
    /// The cached asset at path, or null.
    /// </summary>
    public T GetAssetDirectly<T>(string path, bool fromCache = true) where T : class
    {
        object asset;
        return fromCache && cache.TryGetValue(path, out asset) ? asset as T : null;
    }

    /// <summary>
    /// The bundled text asset's text at path, or null.
    /// </summary>
    public string GetText(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        return asset != null ? asset.text : null;
    }

    /// <summary>
    /// The cached asset, else (with fromResources) the bundled one, cached when keep is set.
    /// </summary>
    public T GetAsset<T>(string path, bool fromResources = true, bool keep = true) where T : UnityEngine.Object
    {
        T asset = GetAssetDirectly<T>(path);
        if (asset == null && fromResources)
        {
            asset = Resources.Load<T>(path);
            if (keep && asset != null)
                cache[path] = asset;
        }
        return asset;
    }

    /// <summary>
    /// Checks for newer assets; there is nothing to download, so onFinished runs at once.
    /// </summary>
    public void InitiateUpdate(Action onFinished, bool showProgress = true)
    {
        if (onFinished != null)
            onFinished();
    }
}
