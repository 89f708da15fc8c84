/*
 * Keeps a name-to-object cache of game assets listed in the Resources file "xml/asset_list",
 * grouped into named batches. LoadAssetList must run first, because every load, batch and unload
 * looks names up in the tables it fills. Assets load synchronously through LoadAsset, or in
 * coroutines started on GameStateManager.Instance through LoadAssetAsync and LoadBatch. Every path
 * ends in ProcessAsset, which turns image bytes into a Texture2D wrapped in ImageAsset, keeps XML
 * as its TextAsset, and stores the result in s_assetMap. Batch loads report a 0..1 fraction
 * through OnProgress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;

public class AssetManager {

	/// <summary>
	/// Receives the fraction of one batch finished so far, from 0 up to 1.
	/// </summary>
	public delegate void AssetManagerProgressHandler(float progress);

    private enum AssetType {
        Image, XML
    };

    private class AssetInfo {
        public string Name;
        public string Path;
        public AssetType Type;

        public AssetInfo(string name, string path, AssetType type) {
            Name = name;
            Path = path;
            Type = type;
        }
    };

    /// <summary>
    /// Derives from UnityEngine.Object so it can sit in s_assetMap beside TextAssets; Width and
    /// Height keep the decoded size from before any downscaling.
    /// </summary>
    public class ImageAsset : UnityEngine.Object {
        public Texture2D Texture;
        public int Width, Height;
        public ImageAsset(Texture2D texture, int width, int height) {
            Texture = texture;
            Width = width;
            Height = height;
        }
    };

    /// <summary>
    /// Filled only by LoadAssetList, keyed by asset name; it tells a load which path and type
    /// belong to a name.
    /// </summary>
    private static Dictionary<string, AssetInfo> s_assetInfos = new Dictionary<string, AssetInfo>();
    /// <summary>
    /// Batch name to its assets, in list order; an asset whose name was already listed appears only
    /// in the first batch that lists it.
    /// </summary>
    private static Dictionary<string, List<AssetInfo>> s_batchAssetInfos = new Dictionary<string, List<AssetInfo>>();
    /// <summary>
    /// Processed objects keyed by asset name; an entry means loaded. Dictionary.Add throws on a
    /// repeat, so every load path checks this map before calling ProcessAsset.
    /// </summary>
    private static Dictionary<string, UnityEngine.Object> s_assetMap = new Dictionary<string, UnityEngine.Object>();



    public static event AssetManagerProgressHandler OnProgress;

	/// <summary>
	/// Holds -1 until GetMaxTextureSize has queried the device once.
	/// </summary>
	static int s_cachedTextureSize = -1;

	/// <summary>
	/// One LoadBatch call's counters, shared by that batch's coroutines only, so batches loading at
	/// the same time each reach 1 once.
	/// </summary>
	private class BatchProgress {
		public int TotalLoadCount;
		public int CurrentLoadedCount;
	}

	public static void FireEventProgress(float progress)
	{
		if (OnProgress != null)
		{
			OnProgress(progress);
		}
	}

    public static void LoadAssetList() {
        TextAsset asset = Resources.Load("xml/asset_list") as TextAsset;

        var doc = new XmlDocument();
        doc.LoadXml(asset.text);

        // The root's element children are batches, each with a name attribute; their element
        // children are assets with name, path and type attributes.
        var batches = doc.DocumentElement.ChildNodes;
        for (int i = 0; i < batches.Count; i++) {
            var batch = batches[i];
            if (batch.NodeType != XmlNodeType.Element) {
                continue;
            }
            string currentBatchName = batch.Attributes["name"].InnerText;
            var batchAssetInfoList = new List<AssetInfo>();
            var assets = batch.ChildNodes;
            for (int j = 0; j < assets.Count; j++) {
                var assetNode = assets[j];
                if (assetNode.NodeType != XmlNodeType.Element) {
                    continue;
                }

                string name = assetNode.Attributes["name"].InnerText;
                string path = assetNode.Attributes["path"].InnerText;
				// Lets one entry point to a per-locale file by substituting the current locale
				// string.
				path = path.Replace("${locale}", GameStateManager.Instance.LocaleString);
                string type = assetNode.Attributes["type"].InnerText;

				// Any type text other than exactly "XML" is treated as an image.
				AssetType assetType = AssetType.Image;
				switch (type)
				{
					case "XML":
						assetType = AssetType.XML;
						break;
				}

				AssetInfo assetInfo = new AssetInfo(name, path, assetType);
				if (s_assetInfos.ContainsKey(name)) {
					Debug.LogWarning("Tried to re-add " + name);
				}
				else {
					s_assetInfos.Add(name, assetInfo);
					batchAssetInfoList.Add(assetInfo);
				}
            }
            // A batch name seen twice makes Dictionary.Add throw, so batch names must be unique.
            s_batchAssetInfos.Add(currentBatchName, batchAssetInfoList);
        }
        // The list's TextAsset is no longer needed once the XML is parsed.
        Resources.UnloadAsset(asset);
    }

    /// <summary>
    /// Returns the cached object if present; otherwise it loads from Resources in the same call and
    /// ProcessAsset caches the result. Unknown names log an error and return null.
    /// </summary>
    public static UnityEngine.Object LoadAsset(string assetName) {
        UnityEngine.Object tempObject = null;
        if (s_assetMap.TryGetValue(assetName, out tempObject)) {
            return tempObject;
        }

        if (!s_assetInfos.ContainsKey(assetName)) {
            Debug.LogError("Tried to load nonexistent asset " + assetName);
            return null;
        }

        var assetInfo = s_assetInfos[assetName];
        var loadedAsset = Resources.Load(assetInfo.Path);
        return ProcessAsset(assetInfo, loadedAsset);
    }

    /// <summary>
    /// Even a cached asset reaches onComplete one frame later through DelayedOnComplete, so callers
    /// never get the callback during this call.
    /// </summary>
    public static void LoadAssetAsync(string assetName, Action<UnityEngine.Object> onComplete = null) {
        UnityEngine.Object tempObject = null;
        if (s_assetMap.TryGetValue(assetName, out tempObject)) {
            if (onComplete != null) {
                GameStateManager.Instance.StartCoroutine(DelayedOnComplete(tempObject, onComplete));
            }
        }
        else {
            GameStateManager.Instance.StartCoroutine(LoadAssetAsyncCoroutine(assetName, onComplete));
        }
    }

    private static UnityEngine.Object ProcessAsset(AssetInfo assetInfo, UnityEngine.Object loadedObject) {
		switch (assetInfo.Type)
		{
			case AssetType.Image:
				TextAsset textAsset = loadedObject as TextAsset;
				// A 1x1 placeholder; LoadImage below resizes it to the decoded image.
				Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				texture.wrapMode = TextureWrapMode.Clamp;
				texture.name = assetInfo.Path;

				// A missing resource, or one that is not a TextAsset, yields null and leaves
				// nothing cached.
				if (textAsset == null) {
					Debug.LogError("Error processing " + texture.name + " at " + assetInfo.Path);
					UnityEngine.Object.Destroy(texture);
					return null;
				}
				// Images are stored as raw file bytes in a TextAsset, and LoadImage decodes them
				// into the texture.
				texture.LoadImage(textAsset.bytes);
				int MaxTextureSize = GetMaxTextureSize();
				int width = texture.width;
				int height = texture.height;

				// Each side is capped on its own, for example 4096x1024 with a 2048 limit becomes
				// 2048x1024, while ImageAsset still records 4096x1024.
				if (width > MaxTextureSize || height > MaxTextureSize) {
					ScaleTexture(texture, Mathf.Min(MaxTextureSize, width), Mathf.Min(MaxTextureSize, height));
				}

				ImageAsset imageAsset = new ImageAsset(texture, width, height);

				s_assetMap.Add(assetInfo.Name, imageAsset);

				// The source bytes are released once decoded, because only the texture is kept.
				Resources.UnloadAsset(textAsset);

				return imageAsset;
			case AssetType.XML:
				TextAsset textAssetXml = loadedObject as TextAsset;

				s_assetMap.Add(assetInfo.Name, textAssetXml);
				return textAssetXml;
			default:
				return null;
		}
    }

    private static IEnumerator LoadAssetAsyncCoroutine(string assetName, Action<UnityEngine.Object> onComplete = null) {
        // Waits one frame so the callback never runs inside the LoadAssetAsync call.
        yield return null;
        // LoadAsset returns the entry another load cached meanwhile, and null for unknown names.
        var processedObject = LoadAsset(assetName);

        if (onComplete != null) {
            onComplete(processedObject);
        }
    }

    /// <summary>
    /// Only cached names do anything; the type from s_assetInfos decides how the object is
    /// released.
    /// </summary>
    public static void UnloadAsset(string assetName) {
        if (assetName == null) {
            return;
        }
        UnityEngine.Object assetObject = null;
        if (s_assetMap.TryGetValue(assetName, out assetObject)) {
            // XML goes back to Resources, while a decoded image owns its texture and must be
            // destroyed.
            if (s_assetInfos[assetName].Type == AssetType.XML) {
                Resources.UnloadAsset(assetObject);
            }
            else if (s_assetInfos[assetName].Type == AssetType.Image) {
                ImageAsset imageAsset = (ImageAsset)assetObject;
                UnityEngine.Object.Destroy(imageAsset.Texture);
                UnityEngine.Object.Destroy(imageAsset);

				imageAsset.Texture	= null;
				imageAsset			= null;

            }
            s_assetMap.Remove(assetName);
        }
    }

	/// <summary>
	/// Starts one coroutine per asset that share a fresh BatchProgress; onComplete runs from
	/// whichever coroutine counts the last asset. An unknown or empty batch starts nothing and
	/// never calls onComplete.
	/// </summary>
	public static void LoadBatch(string batchName, Action onComplete = null) {
        if (s_batchAssetInfos.ContainsKey(batchName)) {
            var batchInfo = s_batchAssetInfos[batchName];
            int loadCount = batchInfo.Count;
			BatchProgress batchProgress = new BatchProgress();
			batchProgress.TotalLoadCount = loadCount;

            for (int i = 0; i < loadCount; i++) {
                AssetInfo assetInfo = batchInfo[i];
				GameStateManager.Instance.StartCoroutine(LoadBatchSingleAsync(assetInfo, batchProgress, onComplete));
            }
        }
    }
	
    public static void UnloadBatch(string batchName)
	{
        if (s_batchAssetInfos.ContainsKey(batchName))
		{
            List<AssetInfo> batchInfo = s_batchAssetInfos[batchName];
            foreach (AssetInfo assetInfo in batchInfo)
			{
                UnloadAsset(assetInfo.Name);
            }
            // After the cache drops its entries, this frees resources that are no longer
            // referenced anywhere.
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Loads one asset after another, firing progress (i + 1) / count after each, for example 1/3,
    /// 2/3, 1.
    /// </summary>
    private static IEnumerator LoadBatchAsync(string batchName, Action onComplete = null) {
        List<AssetInfo> batchInfo = s_batchAssetInfos[batchName];
        int loadCount = batchInfo.Count;

        for (int i = 0; i < loadCount; i++) {
            AssetInfo assetInfo = batchInfo[i];
            ResourceRequest request = Resources.LoadAsync(assetInfo.Path);
            yield return request;
            if (!s_assetMap.ContainsKey(assetInfo.Name)) {
                ProcessAsset(assetInfo, request.asset);
            }

			float progress = (float)(i + 1) / (float)loadCount;
            FireEventProgress(progress);
		}

        if (onComplete != null) {
            onComplete();
        }
    }

    private static IEnumerator LoadBatchSingleAsync(AssetInfo assetInfo, BatchProgress batchProgress, Action onComplete = null) {
        // Deferring a frame lets LoadBatch start every coroutine before any of them touches the
        // cache.
        yield return null;

        // An asset that is already cached still counts toward the batch's progress.
        if (!s_assetMap.ContainsKey(assetInfo.Name)) {
		    ResourceRequest request = Resources.LoadAsync(assetInfo.Path);

		    yield return request;
		
		    // Another load may have cached the asset while this request was in flight.
		    if (!s_assetMap.ContainsKey(assetInfo.Name)) {
			    ProcessAsset(assetInfo, request.asset);
		    }
        }

		batchProgress.CurrentLoadedCount++;

		// With 4 assets this fires 0.25, 0.5, 0.75 and then 1 as the coroutines finish in any
		// order; only the last count reaches 1.
		float progress = (float)batchProgress.CurrentLoadedCount / (float)batchProgress.TotalLoadCount;
        FireEventProgress(progress);

        if ((progress >= 1.0f) && (onComplete != null))
		{
            onComplete();
        }
	}

    private static IEnumerator DelayedOnComplete(UnityEngine.Object preloadedAsset, Action<UnityEngine.Object> onComplete) {
        yield return null;
        onComplete(preloadedAsset);
    }

    public static UnityEngine.Object GetAsset(string assetName) {
        if (s_assetMap.ContainsKey(assetName)) {
            return s_assetMap[assetName];
        }
        else {
            return null;
        }
    }

    public static void UnloadAllAssets() {
        // Keys are copied first because UnloadAsset removes entries from s_assetMap, and changing
        // a dictionary while enumerating it throws.
        List<string> assetNames = new List<string>();

        foreach (string assetName in s_assetMap.Keys) {
            assetNames.Add(assetName);
        }

        int count = assetNames.Count;
        for (int i = 0; i < count; i++) {
            UnloadAsset(assetNames[i]);
        }
    }

	/// <summary>
	/// Asks OpenGL ES for GL_MAX_TEXTURE_SIZE through Android's Java GLES20 class, reading the
	/// result from a one-int IntBuffer, then reuses the cached value.
	/// </summary>
	public static int GetMaxTextureSize()
	{
		if (s_cachedTextureSize != -1)
		{
			return s_cachedTextureSize;
		}

		using (AndroidJavaClass gles20 = new AndroidJavaClass("android.opengl.GLES20"))
		{
			using (AndroidJavaClass intBufferFactory = new AndroidJavaClass("java.nio.IntBuffer"))
			{
				AndroidJavaObject intBuffer = intBufferFactory.CallStatic<AndroidJavaObject>("allocate", 1);
				int GL_MAX_TEXTURE_SIZE = gles20.GetStatic<int>("GL_MAX_TEXTURE_SIZE");
				gles20.CallStatic("glGetIntegerv", GL_MAX_TEXTURE_SIZE, intBuffer);
				s_cachedTextureSize = intBuffer.Call<int>("get", 0);
			}
		}

		return s_cachedTextureSize;
	}

	/// <summary>
	/// Samples the old image bilinearly at normalized coordinates i/width and j/height into a
	/// row-major buffer, then resizes the texture in place and writes the samples back.
	/// </summary>
	static void ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
	{
		Color[] colors = new Color[targetWidth * targetHeight];

		int index = 0;
		for (int j = 0; j < targetHeight; j++) {
			for (int i = 0; i < targetWidth; i++) {
				var color = source.GetPixelBilinear((float)i / (float)targetWidth, (float)j / (float)targetHeight);
				colors[index] = color;
				index++;
			}
		}

		source.Resize(targetWidth, targetHeight, source.format, false);
		source.SetPixels(colors);
		// Apply uploads the changed pixels to the GPU.
		source.Apply();
	}
}
