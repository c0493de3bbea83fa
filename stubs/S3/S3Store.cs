// Stand-in for the S3 storage service: requests to an S3 host (s3.* or *.s3.*) made through WWW are stored in process under persistentDataPath/s3/<host>/<path>; other hosts go on to the transport installed before it.
using System;
using System.IO;
using UnityEngine;

public static class S3Store
{
    static bool installed;

    public static string Root => Path.Combine(Application.persistentDataPath, "s3");

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Install()
    {
        if (installed) return;
        installed = true;
        var next = WWW.Transport;
        WWW.Transport = (url, data, headers) =>
        {
            var uri = new Uri(url);
            if (!uri.Host.StartsWith("s3.") && !uri.Host.Contains(".s3."))
                return next != null ? next(url, data, headers) : throw new Exception("Cannot resolve destination host");
            var file = Path.Combine(Root, uri.Host, uri.AbsolutePath.TrimStart('/'));
            if (data == null) return File.ReadAllText(file);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data);
            return "";
        };
    }
}
