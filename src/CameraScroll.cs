/*
 * Lets the mouse wheel pull the scene camera in and out smoothly without ever moving the camera's
 * real transform. Update turns wheel input into a target scroll value between 0 and 1, and eases
 * the current value toward it. It then places a child object, animMover, along the interpolated
 * offset and tilt. Just before culling, OnPreCull moves the camera onto animMover's pose, and
 * OnPostRender puts it back, so other scripts always see the original pose. Init has to run before
 * the first Update, because it creates animMover and finds the GUI camera; Start takes care of
 * that.
 */
using UnityEngine;
using Proto3;

/**
@file CameraScroll.cs
@desc 鼠标控制场景相机的滚动表现
*/
public class CameraScroll : MonoBehaviour
{
	private Transform myTransform;
	private float targetScroll = 0.0f;
	private float scroll = 0.0f;
	private bool startFlag = false;
	private Transform animMover;
	private Vector3 originPos;
	private Quaternion originRot;
	public Camera animMoverCamera;
	private Camera guiCamera = null;

	/// <summary>
	/// Offsets reached at scroll = 1; at scroll = 0 animMover sits exactly on the camera.
	/// </summary>
	private float targetPosY = -1.5f;
	//目标最终各轴向插值偏移
	private float targetPosZ = 18.0f;
	private float targetRotX = -10.0f;
	public float scrollSpeed = 1.5f;
	//滚动时间
	public float followSpeed = 5.0f;
	//做平滑滚动追踪时的速度
	public bool smooth = true;
	//是否开启平滑功能


	private void Awake(){
		myTransform = transform;
	}

	// Use this for initialization
	void Start () {
		Init();
	}

	public void Init(){
		animMover = new GameObject("AnimMover").transform;
		//生成一个虚拟摄像机，去掉和原始摄像机的冲突
		animMoverCamera = animMover.gameObject.AddComponent<Camera>();
		// A disabled camera with an empty culling mask renders nothing. Update copies the main
		// camera's field of view onto it every frame.
		animMoverCamera.fieldOfView = camera.fieldOfView;
		animMoverCamera.cullingMask = 0;
		animMoverCamera.enabled = false;
		
		animMover.position = myTransform.position;
		animMover.rotation = myTransform.rotation;
		// The pose is copied before parenting, so animMover starts with a zero local position and
		// rotation. That is why the Lerp calls can interpolate from 0.
		animMover.parent = myTransform;
		startFlag = true;

		// Expects this exact path in the scene hierarchy; the wheel raycast in Update relies on
		// it.
		guiCamera = GameObject.Find("/Globals/GUI Camera").GetComponent<Camera>();

	}

	// Update is called once per frame
	void Update () {
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if(Mathf.Abs(wheel)>0.001f){
			Ray ray = guiCamera.ScreenPointToRay (Input.mousePosition);
			RaycastHit hitObject;
			
			// Only colliders on the GUI layer are tested. When the pointer is over one, the wheel
			// goes to the GUI and the camera ignores it.
			int enableLayerMask = 1 << LayerMask.NameToLayer("GUI");
			
			if (Physics.Raycast(ray, out hitObject, Mathf.Infinity, enableLayerMask))
			{
				return;
			}
			// With scrollSpeed 1.5, one wheel step of 0.1 adds 0.15. The clamp below keeps the
			// result between 0 and 1.
			targetScroll += wheel * scrollSpeed;
			//否则确定相机位置变化值
			if (targetScroll < 0.0f) {
				targetScroll = 0.0f;
			} else if (targetScroll > 1.0f) {
				targetScroll = 1.0f;
			}
		}
		if(smooth){
			// The gap closes by followSpeed × deltaTime each frame. With followSpeed 5 and a 0.02
			// s frame, scroll goes from 0 toward 1 by 0.1, then by 0.09, and so on.
			scroll +=  (targetScroll - scroll) * Time.deltaTime  * followSpeed;
		}
		else{
			scroll = targetScroll;
		}
		
		//改变animMover的position和rotation，使animMover做插值滚动表现
		if(!smooth || (scroll != targetScroll && Mathf.Abs(scroll - targetScroll) > 0.001f)){
			// At scroll 0.5 this gives local y −0.75, z 9 and an x tilt of −5 degrees.
			animMover.localPosition = new Vector3(animMover.localPosition.x, Mathf.Lerp(0, targetPosY, scroll), Mathf.Lerp(0, targetPosZ, scroll));
			animMover.localEulerAngles = new Vector3(Mathf.Lerp(0, targetRotX, scroll), animMover.localEulerAngles.y, animMover.localEulerAngles.z);
		}
		else{
			scroll = targetScroll;
		}
		
		//animMoverCamera的视角大小同步
		animMoverCamera.fieldOfView = camera.fieldOfView;
		
		
		
	}

	//摄像机渲染前先将自己的位置和旋转值指向虚拟的animMover
	void OnPreCull(){
		
		// startFlag is false until Init has run, so no swap happens before animMover exists.
		if(startFlag){
			originPos = myTransform.position;
			originRot = myTransform.rotation;
			
			myTransform.position = animMover.position;
			myTransform.rotation = animMover.rotation;
		}
		
	}
	
	//摄像机渲染后再将自己的位置和旋转值还原
	//这样做是为了不影响摄像机的其他功能
	void OnPostRender(){
		
		if(startFlag){
			myTransform.position = originPos;
			myTransform.rotation = originRot;
		}
		
	}
}
