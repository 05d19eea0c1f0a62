/*
 * LoadTextureCached only starts LoadTextureCoroutine on this object. The coroutine picks either
 * the cached file or the URL, then waits through a WWWRequest until the load is done. It decodes
 * the bytes, writes a fresh download to the cache, and always calls back, passing null on failure.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads textures, keeping each in a file under persistentDataPath by its file name and reading
/// it from there next time.
/// </summary>
public class URLLoader : DRAVATROSingleManager<URLLoader>
{
    public void LoadTextureCached(string url, string fileName, Action<Texture2D> onLoaded, bool forceDownload)
    {
        StartCoroutine(LoadTextureCoroutine(url, fileName, onLoaded, forceDownload));
    }

    private IEnumerator LoadTextureCoroutine(string url, string fileName, Action<Texture2D> onLoaded, bool forceDownload)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        // forceDownload skips an existing file, and the fresh bytes then overwrite it.
        bool cached = !forceDownload && File.Exists(path);
        WWW www = new WWW(cached ? "file://" + path : url);
        yield return StartCoroutine(new WWWRequest(www));

        Texture2D texture = new Texture2D(2, 2);
        // A load counts only if there is no error and the bytes decode as an image; LoadImage
        // replaces the placeholder 2x2 size with the image's own.
        if (string.IsNullOrEmpty(www.error) && texture.LoadImage(www.bytes))
        {
            if (!cached)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                // Only bytes that decoded get written, so a failed or non-image download leaves no
                // file behind.
                File.WriteAllBytes(path, www.bytes);
            }
        }
        else
        {
            texture = null;
        }

        if (onLoaded != null)
        {
            onLoaded(texture);
        }
    }
}
