/*
 * Starts loading the scene named "start" in the background and spins the optional loading sprite
 * each frame until the scene switches.
 */
using UnityEngine;
using System.Collections;

public class LoadGame : MonoBehaviour {

		
	public UISprite loadingImg;
	private AsyncOperation async;

	void Start () {
		StartCoroutine(loadScene());
	}
		
	IEnumerator loadScene()
	{
		async = Application.LoadLevelAsync("start");
		 
		yield return async; 
			
	}		
	
	void Update () {
		if(loadingImg != null)
			loadingImg.transform.Rotate(-Vector3.forward * (Time.deltaTime * 100));
	}
}
