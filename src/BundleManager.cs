/*
 * Loads game content from two sources: prefabs under the Resources folder, and asset bundles
 * downloaded over the web and cached by lower-cased name in m_mBundle. LoadBundle is the entry
 * point for bundles. When a bundle is already cached, it returns the object named after it at
 * once. Otherwise it starts DoLoadBundle and returns null, and the caller has to ask again once
 * that coroutine has stored the bundle. GetBaseURL supplies the download root for each request.
 * The DEBUG region keeps the last ten messages and draws them on screen while the overlay is
 * toggled on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BundleManager : MonoBehaviour
{
	[HideInInspector]
	Dictionary<string, AssetBundle> m_mBundle = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Flipped by the backquote key in Update, and read by OnGUI together with the global
	/// USE_INFODEBUG switch.
	/// </summary>
	private bool openDebug = false;
	public const string BUND_CLIENTPROTO = "ClientProto";

	// Use this for initialization
	void Awake()
	{

	}

	// Use this for initialization
	void Start()
	{
	}

	#region DEBUG
	public string stringToEdit = string.Empty;
	private string serverPortStr = "2000";
	private Queue queue = new Queue();
	/// <summary>
	/// Keeps a rolling window of ten messages. The eleventh call drops the oldest one. The text is
	/// then rebuilt from scratch, with a newline in front of each message, so it always starts with
	/// a blank line.
	/// </summary>
	public void AddStringToEdit(string str){
				queue.Enqueue(str);
				if(queue.Count > 10){
						queue.Dequeue();
				}
				stringToEdit = string.Empty;
				for(int i = 0; i < queue.Count; ++ i){
						stringToEdit += "\n" + (string)(queue.ToArray()[i]);
				}
	}
		
	void OnGUI(){
		// The overlay needs both switches on. The label covers the bottom 400 pixels across the
		// full screen width.
		if(Defines.DefineType.USE_INFODEBUG && openDebug){
			GUI.Label(new Rect(10, Screen.height - 400, Screen.width, 400), stringToEdit);
		}
	}
	void Update(){
		if(Input.GetKeyDown(KeyCode.BackQuote)){
			openDebug = !openDebug;
		}
	}
	#endregion



	public IEnumerator DoInit0()
	{
			yield return 0;
	}

	/// <summary>
	/// With USE_LOCALHOST on, the root is a fixed local file path. Otherwise it comes from
	/// NetManager, and a fixed address is used only when that call returns null; an empty string
	/// would pass through unchanged.
	/// </summary>
	public string GetBaseURL()
	{	
			string uri;
			if(Defines.DefineType.USE_LOCALHOST){
				uri = "file://D:/BOProject/build/webTarget_Chinese/";
			}else{
				uri = NetManager.GetUnityUrlPrefix();
				if(uri == null){
					uri = "http://172.18.18.40/public/WebPlayer/";
				}
				Utility.DebugLog("Stream Url = " + uri, this);
			}
			return uri;
	}


	/// <summary>
	/// 加载原型模版，原型符合暂时写死
	/// </summary>
	/// <returns>
	/// The actor proto.
	/// </returns>
	public Object LoadActorProto(){
		string vUrl = "GUI/ActorProto";
		return Resources.Load(vUrl);
	}


	/// <summary>
	/// Loads the resource.目前资源只有两个文件夹:Actor和GUI,Actor1g的
	/// </summary>
	/// <returns>
	/// The resource.
	/// </returns>
	/// <param name='path'>
	/// Path.
	/// </param>
	/// <param name='bundleName'>
	/// Bundle name.
	/// </param>
	public Object LoadResource(string path,string bundleName){
		// Joins the folder and the name with "/", so ("GUI", "ActorProto") loads "GUI/ActorProto".
		// Resources.Load gives null when nothing is at that path.
		bundleName = path +"/"+bundleName;
		return Resources.Load(bundleName);
	}

	/// <summary>
	/// The dictionary entry is removed whether or not a bundle was found. With unloadAll true,
	/// Unload also frees the objects already loaded from the bundle, not just the bundle data.
	/// </summary>
	public void UnLoadAssetBundle(string bundleName, bool unloadAll=true){
		AssetBundle ab = GetBundle(bundleName.ToLower());
		if(ab){
					Utility.DebugLog("unload bundlename:"+bundleName, this);
					//unload resource in the bundle
					ab.Unload(unloadAll);
		}
		//真正释放了内存的方式是application.unload,检测到没有内存后删除所有为uninstance的assets
		m_mBundle.Remove(bundleName.ToLower());
	}

	public bool CheckBundleExist(string bundName){
		return m_mBundle.ContainsKey(bundName.ToLower());
	}

	public AssetBundle GetBundle(string bundName)
	{
			AssetBundle ab = null;
			m_mBundle.TryGetValue(bundName.ToLower(), out ab);
			return ab;
	}

	/// <summary>
	/// Returns null both while a download is under way and after a failed one. The asset is looked
	/// up under the bundle's own name, using the caller's casing, and must be a GameObject.
	/// </summary>
	public Object LoadBundle(string bundleName){
			Object go = null;
			if (m_mBundle.ContainsKey(bundleName.ToLower()))
					{
				AssetBundle ab = GetBundle(bundleName);
				Object[] assets = ab.LoadAll();
				go = ab.Load(bundleName,typeof(GameObject));
					}
			else
					{
							StartCoroutine(DoLoadBundle(bundleName));
					}
			return go;
	}
	
	/// <summary>
	/// The URL is the base URL, then the bundle name, then ".assetbundle", so "hero" becomes base +
	/// "hero.assetbundle". On error nothing is cached, so the next LoadBundle tries again. If two
	/// downloads of one name overlap, the ContainsKey check keeps the first bundle stored.
	/// </summary>
	private IEnumerator DoLoadBundle(string bundleName){
			string url = string.Empty;
			WWW www = null;
			Utility.DebugLog(Application.persistentDataPath, this);
			Utility.DebugLog(Application.dataPath, this);
			url = GetBaseURL() + bundleName+".assetbundle";
			Utility.DebugLog(url, this);
			www = new WWW(url);
			while(!www.isDone)
					yield return 0;
			if (www.error != null) {
					Utility.DebugLog("Error: " + www.error, this);
					www.Dispose();
			}
			else {
					
					//加载bundle
					if (!m_mBundle.ContainsKey(bundleName.ToLower()))
							m_mBundle.Add(bundleName.ToLower(), www.assetBundle);
					
					www.Dispose();
					www = null;
			}
			yield return 0;
	}
}
