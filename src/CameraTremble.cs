/*
 * Shakes the camera's image by applying a random offset before each render and removing it
 * afterwards, so the transform other code sees stays put. Once every interval seconds a new offset
 * is drawn inside a sphere of radius scope. Axes switched off through X, Y and Z are zeroed, and
 * Init always switches Y off. Until the first interval has passed the offset is zero. Shaking
 * starts only once Init has been called.
 */
using UnityEngine;

/**
@file CameraTremble.cs
@desc 控制场景相机的自动抖动
*/
public class CameraTremble : MonoBehaviour
{
	private Transform myTransform;
	public bool X = true;
	public bool Y = true;
	public bool Z = true;
	private float scope = 0.25f;
	//晃动的幅度
	private float t = 0.0f;
	//timer
	private float interval = 1.0f;
	//晃动的周期
	private Vector3 randPos;
	
	private bool startFlag = false;
	private void Awake(){
		myTransform = transform;
	}
	
	//伤害后摄像机晃动特效调用一次的init，scope为幅度值，interval为刷新一次的间隔时长
	public void Init(float scope0, float interval0){
		scope = scope0;
		interval = interval0;
		Y = false;
		startFlag = true;
	}
	
	//在渲染前为自己做偏移，并在渲染完后再归位，以保证自身视角永远居中
	void OnPreCull(){
		if(startFlag){
			if(t < interval){
				t += Time.deltaTime;
			}
			else{
				
				// With scope 0.25, each axis of the offset lies between −0.25 and 0.25. The same
				// offset is used every frame until the next draw.
				randPos = Random.insideUnitSphere * scope;
				
				if(!X){
					randPos = new Vector3(0.0f, randPos.y, randPos.z);
				}
				if(!Y){
					randPos = new Vector3(randPos.x, 0, randPos.z);
				}
				if(!Z){
					randPos = new Vector3(randPos.x, randPos.y, 0);
				}
				
				t = 0.0f;
				
			}
			
			myTransform.position += randPos;
		}
		
	}
	
	void OnPostRender(){
		if(startFlag){
			// Subtracts exactly what OnPreCull added, so the position drifts back to where it was
			// after each frame.
			myTransform.position -= randPos;
		}
	}
}
