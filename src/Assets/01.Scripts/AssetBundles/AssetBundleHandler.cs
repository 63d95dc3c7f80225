/*
 * On start, fetches a manifest bundle named after the platform, reads the hash it records for the
 * configured bundle, then downloads that bundle through the cache keyed by that hash and
 * instantiates the configured asset. The coroutines run as a fixed chain: manifest, then bundle,
 * then either saving the bundle's bytes to disk or, on failure, loading a previously saved copy.
 * assetBundleHash is the state carried from the first step to the second.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class AssetBundleHandler : MonoBehaviour {

    [SerializeField]
    private string assetBundleName;

    [SerializeField]
    private string assetName;

    /// <summary>
    /// Stays the default Hash128 when the manifest request fails or lacks this bundle, and
    /// DownloadAssetBundle then uses it as it is.
    /// </summary>
    private Hash128 assetBundleHash = new Hash128();

    // Use this for initialization
    private void Start() {
        StartCoroutine(DownLoadAssetBundleManifest());
        
    }

    IEnumerator DownLoadAssetBundleManifest() {
        using (UnityWebRequest uwr = UnityWebRequest.GetAssetBundle(AssetBundles.Utility.GetPlatformName())) {

            yield return uwr.Send();
            while (!uwr.isDone) {
                yield return null;
            }

            if (uwr.error != null) {
                PelmeLix.Utilities.Log(uwr.error, Color.red);
            }
            else {
                AssetBundle _bundle = DownloadHandlerAssetBundle.GetContent(uwr);
                if (_bundle != null) {

                    AssetBundleManifest manifest = _bundle.LoadAsset<AssetBundleManifest>(AssetBundles.Utility.GetPlatformName());
                    if (manifest != null) {
                        assetBundleHash = manifest.GetAssetBundleHash(assetBundleName);
                    }
                }
            }
        }
        // Sits outside the error checks, so the bundle download starts even when the manifest step
        // failed.
        StartCoroutine(DownloadAssetBundle());
    }

    IEnumerator DownloadAssetBundle() {
        // assetBundleName serves as the URL, and the hash selects the cached version, so a new
        // hash in the manifest forces a fresh download.
        using (WWW uwr = WWW.LoadFromCacheOrDownload(assetBundleName, assetBundleHash)) {
            while (!uwr.isDone) {
                yield return null;
            }

            if (uwr.error != null) {
                PelmeLix.Utilities.Log(uwr.error);
                // Fallback to the copy SaveAssetBundleToDisk wrote on an earlier successful run.
                StartCoroutine(LoadAssetFromDisk());
            }
            else {
                AssetBundle bundle = uwr.assetBundle;
                LoadAsset(bundle, assetName);

                // Fetches the raw bytes separately so they can be written to disk; if this fetch
                // fails, the save is skipped.
                using (WWW download = new WWW(assetBundleName)) {
                    yield return download;
                    if (download.error == null) {
                        SaveAssetBundleToDisk(download);
                    }
                }
                yield break;
            }
        }
    }

    IEnumerator LoadAssetFromDisk() {
        // This path must match the one built in SaveAssetBundleToDisk.
        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(Application.persistentDataPath + "/" + assetBundleName + ".assetbundle");

        while (!request.isDone) {
            yield return null;
        }
        if (request != null) {
            AssetBundle bundlest = request.assetBundle;
            LoadAsset(bundlest, assetName);
        }
    }

    private void LoadAsset(AssetBundle _bundle, string _assetName) {
        if (_bundle != null) {
            // An asset that isn't a GameObject becomes null through the as cast and is skipped.
            GameObject newObj = _bundle.LoadAsset(_assetName) as GameObject;
            if (newObj != null) {
                Instantiate(newObj);
            }
        }
    }

    void SaveAssetBundleToDisk(WWW download) {
        string path = Application.persistentDataPath + "/" + assetBundleName + ".assetbundle";
        // FileMode.Create overwrites any earlier saved copy.
        var saveFile = new FileStream(path, FileMode.Create);
        saveFile.Write(download.bytes, 0, download.bytes.Length);
        saveFile.Close();
    }
}
