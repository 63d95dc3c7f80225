/*
 * Loads a simulation scene chosen by name, either directly from the build or from versioned asset
 * bundles on a server. LoadScene clears earlier state, parses the request and starts
 * LoadSceneInternal. That coroutine checks the server's latest version and then loads the platform
 * manifest, a CRC table and an optional common bundle, falling back to copies saved on disk. It
 * then fetches the scene's bundle through Unity's cache and opens its first scene. Every step
 * writes a target fill into fillImageTowards, and Update copies that value to the progress bar;
 * any failure shows the retry panel and starts polling for a connection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AssetBundles;
using DG.Tweening;
using SimpleJSON;
using System.IO;
using System.Linq;
using TMPro;
using PelmeLix;

public class AssetBundleTrial : MonoBehaviour
{
	/// <summary>
	/// Static lists survive scene changes, so bundles and scenes already loaded are remembered when
	/// this loader is used again.
	/// </summary>
	private static List<string> loadedCommomAssetBundles = new List<string>();
	/// <summary>
	/// Kept index-aligned with loadedScenePaths: the scene name at position i was found at the
	/// scene path at position i.
	/// </summary>
	private static List<string> loadedSceneNames = new List<string>();
	private static List<string> loadedScenePaths = new List<string>();
	/// <summary>
	/// Scene bundles are added here and held open for the rest of the run; they are not unloaded in
	/// UnloadAssetBundles.
	/// </summary>
	private static List<AssetBundle> loadedAssetBundles = new List<AssetBundle>();

	/// <summary>
	/// Set only by SetupBeforeLoadingScene, once the manifest is available and the common bundle is
	/// present when it is required; LoadSceneCoroutine waits on it.
	/// </summary>
	private static bool isReadyToLoadScene = false;

	public bool shouldLoadFromAssetBundle = true;

	[Header("Asset bundle")]
	[SerializeField]
	private string assetBundleBaseURL;
	[SerializeField]
	private int assetBundleVersion;
	private string fileExtension = ".bundle";
	[SerializeField]
	private bool shouldLoadCommonAssetBundle;
	private string commonAssetBundleName = "pelmelix/common";

	[Header("Simulation")]
	[SerializeField]
	private SimulationNamesData simulationNames;
	/// <summary>
	/// Position of sceneNameToLoad among the keys of simulationNamesData, or -1 when the name was
	/// not found there and is used as given.
	/// </summary>
	private int simulationNameIndex = -1;
	private string sceneNameToLoad = string.Empty;
	/// <summary>
	/// Tab number taken from the "@" suffix of a request, passed on to
	/// MasterScript.tabToSwitchFirst; defaults to 1.
	/// </summary>
	private int tabToSwitchFirst = 1;

	[Header("Canvas")]
	[SerializeField]
	private InputField input_sceneName;
	[SerializeField]
	private Text txt_error;
	[SerializeField]
	private GameObject go_retry;
	[SerializeField]
	private GameObject go_update;

	[Header("Loading screen")]
	[SerializeField]
	private GameObject go_loadingScreen;
	[SerializeField]
	private Image img_progressBar;
	[SerializeField]
	private Text txt_percentage;

	private string platform;

	private string assetBundleURL;
	private string manifestURL;

	private int latestVersion;
	private string latestVersionURL;

	private static AssetBundle ab_manifest;
	private static AssetBundleManifest manifest;

	private string crcURL;
	private JSONNode crcJson;

	private static AssetBundle ab_common;

	private bool isAssetBundleLoadSucceded;

	/// <summary>
	/// Target fill for the progress bar, from 0 to 1, written by the loading coroutines and applied
	/// each frame in UpdateLoadingScreen.
	/// </summary>
	private float fillImageTowards;

	private bool shouldRetry;

	private float progress;
	private float nextTarget;
	private float t, t2;

	private void Awake ()
	{
		SetupVariables ();
	}

	private void SetupVariables ()
	{
		platform = AssetBundles.Utility.GetPlatformName ();
		// For example, with platform "Android" and version 5 the bundles live under
		// base/Android/v5, the manifest at base/Android/v5/Android and the CRC table at
		// base/Android/v5/crc.json.
		assetBundleURL = assetBundleBaseURL + "/" + platform + "/v" + assetBundleVersion;
		manifestURL = assetBundleURL + "/" + platform;
		crcURL = assetBundleURL + "/crc.json";
		// version.txt sits outside the versioned folder so that it can report a newer version than
		// this build uses.
		latestVersionURL = assetBundleBaseURL + "/" + platform + "/version.txt";
	}

	public void LoadScene (string _simulationName)
	{
		// Stopping all coroutines first also ends a running RetryAutomatic loop, which calls back
		// into this method.
		StopAllCoroutines ();

		UnloadAssetBundles ();

		ResetParameters ();

		// "name@3" loads "name" and switches to tab 3; "name@x" or "name" uses tab 1.
		if (_simulationName.Contains ("@")) {
			int _index = _simulationName.IndexOf ('@');
			sceneNameToLoad = _simulationName.Substring (0, _index);
			string _parsingString = _simulationName.Substring (_index + 1);
			if (!int.TryParse (_parsingString, out tabToSwitchFirst)) {
				tabToSwitchFirst = 1;
			}
		} else {
			sceneNameToLoad = _simulationName;
			tabToSwitchFirst = 1;
		}

		string _sceneName;
		// The dictionary lookup throws when the key is missing; in that case the whole request
		// string, including any "@" suffix, is used as the scene name.
		try {
			_sceneName = simulationNames.simulationNamesData [sceneNameToLoad];

			simulationNameIndex = simulationNames.simulationNamesData.Keys.IndexOf (sceneNameToLoad);
		} catch {
			_sceneName = _simulationName;
			simulationNameIndex = -1;
		}

		if (shouldLoadFromAssetBundle) {
			// Bundle scene names are capped at 13 characters before lower-casing, so a name such
			// as "abcdefghijklmnop" is looked up as "abcdefghijklm".
			if (_sceneName.Length > 13) {
				_sceneName = _sceneName.Substring (0, 13);
			}
			StartCoroutine (LoadSceneInternal (_sceneName));
		} else {
			StartCoroutine (LoadSceneWithoutAssetBundles (_sceneName));
		}
	}

	private void UnloadAssetBundles ()
	{
		if (ab_manifest != null) {
			// Unload(true) also destroys the objects loaded from the bundle, and removing the
			// common name from the list forces the common bundle to be fetched again.
			ab_manifest.Unload (true);
		}

		if (ab_common != null) {
			ab_common.Unload (true);
		}

		if (loadedCommomAssetBundles.Contains (commonAssetBundleName)) {
			loadedCommomAssetBundles.Remove (commonAssetBundleName);
		}

		ab_manifest = null;
		manifest = null;
		crcJson = null;
	}

	private void ResetParameters ()
	{
		shouldRetry = false;
		isAssetBundleLoadSucceded = false;
		isReadyToLoadScene = false;
		go_retry.gameObject.SetActive (false);
		go_update.SetActive (false);
		txt_error.text = string.Empty;
		fillImageTowards = 0f;
	}

	private IEnumerator LoadSceneInternal (string _sceneName)
	{
		yield return StartCoroutine ("GetLatestVersion");

		// A build is allowed to fall at most two versions behind: with assetBundleVersion 5, a
		// latest version of 7 still loads, but 8 shows the update panel and stops.
		if (latestVersion > assetBundleVersion + 2) {
			go_update.SetActive (true);
			yield break;
		}

		_sceneName = _sceneName.ToLower ();

		if (!isReadyToLoadScene) {
			yield return StartCoroutine (SetupBeforeLoadingScene ());
		} else {
			img_progressBar.fillAmount = 0f;
		}

		if (isReadyToLoadScene) {
			string _assetBundleName = GetAssetBundleName (_sceneName);
			yield return StartCoroutine (LoadSceneCoroutine (_assetBundleName, _sceneName));
		}

		// Reached both when setup failed and when the scene bundle failed, including the offline
		// timeout in LoadSceneCoroutine.
		if (!isAssetBundleLoadSucceded) {
			shouldRetry = true;
			StartCoroutine ("RetryAutomatic");
			go_retry.SetActive (true);
			go_loadingScreen.SetActive (false);
		}
	}

	private IEnumerator GetLatestVersion ()
	{
		using (WWW www = new WWW (latestVersionURL)) {
			yield return www;

			if (!string.IsNullOrEmpty (www.error)) {
				LogError (www.error);
				LogError ("Couldn't get latest asset bundle version. Assuming current version to be latest");
				latestVersion = this.assetBundleVersion;
			} else {
				// int.Parse throws when the response text is not a plain integer.
				latestVersion = int.Parse (www.text);
			}
		}
	}

	private IEnumerator SetupBeforeLoadingScene ()
	{
		yield return StartCoroutine (LoadManifestAndCommonAssetBundles ());

		// Setup counts as ready only if a manifest came from the server or from disk and, when
		// required, the common bundle is marked as loaded.
		if (manifest == null || (shouldLoadCommonAssetBundle && !loadedCommomAssetBundles.Contains (commonAssetBundleName))) {
			isReadyToLoadScene = false;
			string _error = "Please connect to internet and try again";
			LogError (_error);
		} else {
			isReadyToLoadScene = true;
		}
	}

	private IEnumerator LoadManifestAndCommonAssetBundles ()
	{
		// Each source is tried only while the value is still missing: the server first, then the
		// copy saved on disk by an earlier successful run.
		if (manifest == null) {
			yield return StartCoroutine (LoadAssetBundleManifest ());
		}
		if (manifest == null) {
			LoadManifestFromDisk ();
		}

		if (crcJson == null) {
			yield return StartCoroutine (LoadCRC ());
		}
		if (crcJson == null) {
			LoadCRCFromDisk ();
		}

		// 0.1 marks the end of the manifest stage in the progress bands: manifest 0–0.1, common
		// bundle 0.1–0.5, scene bundle 0.1–0.9 and scene activation 0.9–1.
		fillImageTowards = 0.1f;

		if (shouldLoadCommonAssetBundle && !loadedCommomAssetBundles.Contains (commonAssetBundleName)) {
			yield return StartCoroutine (LoadCommonAssetBundles ());
		}
	}

	private IEnumerator LoadAssetBundleManifest ()
	{
		using (WWW www = new WWW (manifestURL)) {
			go_loadingScreen.SetActive (true);

			while (!www.isDone) {
				fillImageTowards = Mathf.Lerp (0.0f, 0.1f, www.progress);
				yield return null;
			}

			if (!string.IsNullOrEmpty (www.error)) {
				LogError ("Coudn't load manifest from server. " + www.error);
			} else {
				ab_manifest = www.assetBundle;
				if (ab_manifest == null) {
					LogError ("No manifest found in " + manifestURL);
				} else {
					// The manifest bundle is read through its first asset name, so the bundle must
					// contain the AssetBundleManifest as that first asset.
					manifest = ab_manifest.LoadAsset<AssetBundleManifest> (ab_manifest.GetAllAssetNames () [0]);
					if (manifest == null) {
						LogError (manifestURL + " does not contain a manifest bundle");
					} else {
						// The raw bytes are saved only after a manifest was read successfully, so
						// the disk copy is one that loaded at least once.
						SaveAssetBundleManifest (www.bytes);
						Debug.Log (platform + " manifest file downloaded and saved. Downloaded: " + www.bytesDownloaded + " B");
					}
				}
			}
		}
	}

	private void Retry ()
	{
		shouldRetry = true;
		StartCoroutine ("RetryAutomatic");
		go_retry.SetActive (true);
		go_loadingScreen.SetActive (false);
	}

	/// <summary>
	/// Polls about once a second while shouldRetry stays true. When the test page returns exactly
	/// "PASS", it restarts LoadScene, which stops this coroutine and clears shouldRetry.
	/// </summary>
	private IEnumerator RetryAutomatic ()
	{
		while (shouldRetry) {
			yield return new WaitForSeconds (1f);

			if (shouldRetry) {
				using (UnityWebRequest www = UnityWebRequest.Get ("http://pelmelix.example/spark/internet_test.html")) {
					yield return www.Send ();

					if (!www.isError) {
						string _expectedOutput = "PASS";
						byte[] _results = www.downloadHandler.data;
						string _serverResult = Encoding.UTF8.GetString (_results);
						if (_expectedOutput == _serverResult) {
							LoadScene (sceneNameToLoad);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Written to the same path that LoadManifestFromDisk reads,
	/// persistentDataPath/&lt;platform&gt;.bundle; FileMode.Create overwrites the previous copy.
	/// </summary>
	private void SaveAssetBundleManifest (byte[] _bytes)
	{
		string path = Application.persistentDataPath + "/" + platform + fileExtension;
		using (FileStream stream = new FileStream (path, FileMode.Create)) {
			stream.Write (_bytes, 0, _bytes.Length);
		}
	}

	private void LoadManifestFromDisk ()
	{
		string _path = Application.persistentDataPath + "/" + platform + fileExtension;
		if (File.Exists (_path)) {
			ab_manifest = AssetBundle.LoadFromFile (_path);
		}

		if (ab_manifest != null) {
			manifest = ab_manifest.LoadAsset<AssetBundleManifest> (ab_manifest.GetAllAssetNames () [0]);
			Debug.Log (platform + " manifest loaded from disk");
		} else {
			LogError ("Couldn't load " + platform + " manifest file from disk");
		}
	}

	private IEnumerator LoadCRC ()
	{
		using (WWW www = new WWW (crcURL)) {
			while (!www.isDone) {
				yield return null;
			}

			if (!string.IsNullOrEmpty (www.error)) {
				LogError ("Coudn't load CRC file from server. " + www.error);
			} else {
				crcJson = JSON.Parse (www.text);

				SaveCRC ();
			}
		}
	}

	/// <summary>
	/// Stores the parsed CRC table so that LoadCRCFromDisk can use it when the server cannot be
	/// reached.
	/// </summary>
	private void SaveCRC ()
	{
		string _path = Application.persistentDataPath + "/crc.json";
		File.WriteAllText (_path, crcJson.ToString ());
	}

	private void LoadCRCFromDisk ()
	{
		string _path = Application.persistentDataPath + "/crc.json";
		if (File.Exists (_path)) {
			crcJson = JSON.Parse (File.ReadAllText (_path));
			Debug.Log ("CRC loaded from disk");
		} else {
			LogError ("Couldn't load CRC from disk");
		}
	}

	/// <summary>
	/// Messages build up in txt_error until ResetParameters clears it on the next LoadScene.
	/// </summary>
	private void LogError (string _error)
	{
		Debug.LogError (_error);
		txt_error.text += _error + "\n";
	}

	private IEnumerator LoadCommonAssetBundles ()
	{
		while (!Caching.ready) {
			yield return null;
		}

		if (manifest == null) {
			yield break;
		}

		if (!DoesAssetBundleExist (commonAssetBundleName)) {
			LogError (commonAssetBundleName + " asset bundle is not included in " + platform + " manifest");
			yield break;
		}

		uint _crc = GetCRC (commonAssetBundleName);

		// The cache is keyed by URL and assetBundleVersion, so a bundle that is already cached for
		// this version loads without a network connection.
		using (WWW www = WWW.LoadFromCacheOrDownload (assetBundleURL + "/" + commonAssetBundleName, assetBundleVersion, _crc)) {
			go_loadingScreen.SetActive (true);

			while (!www.isDone) {
				fillImageTowards = Mathf.Lerp (0.1f, 0.5f, www.progress);
				yield return null;
			}

			if (!string.IsNullOrEmpty (www.error)) {
				LogError (www.error);
				LogError ("Couldn't load " + commonAssetBundleName + " neither from server nor from disk");
				yield break;
			}

			fillImageTowards = 0.5f;

			Debug.Log (commonAssetBundleName + " file downloaded. Downloaded: " + www.size + " B");

			// Checks the list again because another load could have registered the common bundle
			// while this download was running.
			if (!loadedCommomAssetBundles.Contains (commonAssetBundleName)) {
				ab_common = www.assetBundle;
				ab_common.LoadAllAssets ();

				loadedCommomAssetBundles.Add (commonAssetBundleName);
			}
		}
	}

	private bool DoesAssetBundleExist (string _assetBundle)
	{
		string[] _assetBundles = manifest.GetAllAssetBundles ();
		for (int i = 0, _length = _assetBundles.Length; i < _length; i++) {
			if (_assetBundle == _assetBundles [i]) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// If the name is missing from the table or the value can't be read, this returns 0, which
	/// Unity treats as "skip the CRC check".
	/// </summary>
	private uint GetCRC (string _assetBundleName)
	{
		try {
			return (uint)crcJson [_assetBundleName].AsInt;
		} catch {
			return 0;
		}
	}

	/// <summary>
	/// The scene name must be at least 5 characters. For example, "xxs07_light" gives "class07"
	/// from characters 3–4 and "science" because character 2 is 's', producing
	/// "pelmelix/class07/science/xxs07"; any other character at position 2 gives "maths".
	/// </summary>
	private string GetAssetBundleName (string _sceneName)
	{
		string _class = "class" + _sceneName.Substring (3, 2);
		string _subject = _sceneName [2] == 's' ? "science" : "maths" ;
		return "pelmelix/" + _class + "/" + _subject + "/" + _sceneName.Split ('_') [0].ToLower ();
	}

	private IEnumerator LoadSceneCoroutine (string _assetBundleName, string _sceneName)
	{
		isAssetBundleLoadSucceded = false;

		// In this flow the flag is already set by SetupBeforeLoadingScene, so this wait only
		// matters if the coroutine is started some other way.
		while (!isReadyToLoadScene) {
			yield return null;
		}

		while (!Caching.ready) {
			yield return null;
		}

		if (manifest == null) {
			string _error = "Couldn't find " + platform + " manifest file";
			LogError (_error);
			yield break;
		}

		if (!DoesAssetBundleExist (_assetBundleName)) {
			string _error = "Couldn't get " + _assetBundleName + " asset bundle in " + platform + " manifest";
			LogError (_error);
			yield break;
		}

		// A scene whose bundle is already open is loaded again by its saved path, because the same
		// bundle can't be downloaded and opened a second time.
		if (loadedSceneNames.Contains (_sceneName)) {
			int _index = loadedSceneNames.IndexOf (_sceneName);
			string _scenePath = loadedScenePaths [_index];

			isAssetBundleLoadSucceded = true;
			StartCoroutine (LoadSceneAsync (_scenePath));
			yield break;
		}

		uint _crc = GetCRC (_assetBundleName);

		using (WWW www = WWW.LoadFromCacheOrDownload (assetBundleURL + "/" + _assetBundleName, assetBundleVersion, _crc)) {
			go_loadingScreen.SetActive (true);

			// _t counts the continuous time without network reachability; once it goes past one
			// second the coroutine stops and leaves isAssetBundleLoadSucceded false, which brings
			// up the retry panel.
			float _startFillAmount = img_progressBar.fillAmount;
			float _notReachableTimeLimit = 1f;
			float _t = 0;

			while (!www.isDone) {
				fillImageTowards = Mathf.Lerp (0.1f, 0.9f, www.progress);

				if (Application.internetReachability == NetworkReachability.NotReachable) {
					_t += Time.deltaTime;
					if (_t > _notReachableTimeLimit) {
						yield break;
					}
				} else {
					_t = 0;
				}

				yield return null;
			}

			fillImageTowards = 0.9f;

			if (!string.IsNullOrEmpty (www.error)) {
				LogError (www.error);
				LogError ("Couldn't load " + _assetBundleName + " neither from server nor from disk");
				yield break;
			}

			Debug.Log (_assetBundleName + " file downloaded. Downloaded: " + www.bytesDownloaded + " B");

			LoadSceneFromAssetBundle (www, _sceneName);
		}
	}

	private IEnumerator LoadSceneAsync (string _sceneName)
	{
		// These static values are set before the scene loads so that the new scene can read the
		// chosen tab and experiment key when it starts.
		MasterScript.tabToSwitchFirst = tabToSwitchFirst;
		SceneController.currentExperiment = simulationNameIndex >= 0 ? simulationNames.simulationNamesData.GetKeyAt (simulationNameIndex) : sceneNameToLoad;

		go_loadingScreen.SetActive (true);
		AsyncOperation _request = SceneManager.LoadSceneAsync (_sceneName);
		while (!_request.isDone) {
			fillImageTowards = Mathf.Lerp (0.9f, 1f, _request.progress);
			yield return true;
		}
	}

	private void LoadSceneFromAssetBundle (WWW www, string _sceneName)
	{
		AssetBundle _bundle = www.assetBundle;
		string[] _scenePaths = _bundle.GetAllScenePaths ();

		// Only the first scene path in the bundle is recorded and loaded; the bundle stays open
		// through loadedAssetBundles.
		loadedSceneNames.Add (_sceneName);
		loadedScenePaths.Add (_scenePaths [0]);
		loadedAssetBundles.Add (_bundle);

		isAssetBundleLoadSucceded = true;
		StartCoroutine (LoadSceneAsync (_scenePaths [0]));
	}

	public void OnRetry ()
	{
		go_retry.SetActive (false);
		LoadScene (sceneNameToLoad);
	}

	public void OnQuit ()
	{
		Application.Quit ();
	}

	public void OnOpenClick ()
	{
		if (string.IsNullOrEmpty (input_sceneName.text)) {
			Debug.Log ("Invalid scene name");
			return;
		}

		sceneNameToLoad = input_sceneName.text;
		LoadScene (sceneNameToLoad);
	}

	private IEnumerator LoadSceneWithoutAssetBundles (string _sceneName)
	{
		MasterScript.tabToSwitchFirst = tabToSwitchFirst;
		SceneController.currentExperiment = simulationNameIndex >= 0 ? simulationNames.simulationNamesData.GetKeyAt (simulationNameIndex) : sceneNameToLoad;

		go_loadingScreen.SetActive (true);
		AsyncOperation _request = SceneManager.LoadSceneAsync (_sceneName);
		// This path updates the bar directly, because Update applies fillImageTowards only when
		// shouldLoadFromAssetBundle is true.
		while (!_request.isDone) {
			progress = Mathf.Lerp (0f, 1f, _request.progress);
			img_progressBar.fillAmount = progress;
			txt_percentage.text = (img_progressBar.fillAmount * 100).ToString ("0") + " %";
			yield return true;
		}
	}

	private void Update ()
	{
		if (shouldLoadFromAssetBundle) {
			if (go_loadingScreen.activeInHierarchy) {
				UpdateLoadingScreen ();
			}
		}

		// Escape is checked in both load modes.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			OnBack ();
		}
	}

	private void UpdateLoadingScreen ()
	{
		img_progressBar.fillAmount = fillImageTowards;
		txt_percentage.text = (img_progressBar.fillAmount * 100).ToString ("0") + " %";
	}

	private void OnBack ()
	{
		//this is not the real back. If player presses back key when this scene is opened, then the app will quit
		Application.Quit ();
	}
}
