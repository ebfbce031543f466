/*
 * Saves a screenshot, either full-screen or a camera-rendered region, to one PNG file and shares
 * it with a localized message through ExternAPIProxy. isNeedShare gates both capture by stage and
 * sharing, and each share clears it. After a full-screen capture, the next share first shrinks the
 * file on screens over 1024 pixels high and waits for that to finish. Boss stage texts are kept in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ShareManager : MonoBehaviour {
	
	/// <summary>
	/// The numeric values feed the message id sum in ShareMsgwithImg; _NUM matches no case there,
	/// so it shares an empty message.
	/// </summary>
	public enum ShareStage {
		STAGE_GACHA = 0,
		STAGE_DEFEAT_BOSS = 1,
		STAGE_RANK_UP = 2,
		STAGE_10LEVEL_UP = 3,
		STAGE_PVP_9WIN = 4,
		STAGE_CONQUER = 5,
		_NUM	
	};
	
	# region Private Field
	/// <summary>
	/// Passed bare to Application.CaptureScreenshot; every other read and write uses the full path
	/// built from it in Awake.
	/// </summary>
	private const string kScreenshotFileName = "share.png";
	# endregion
	
	# region Public Field
	
	public bool isNeedShare = false;
	/// <summary>
	/// Cleared by each full-screen capture and set when a share starts the resize, so one capture
	/// is resized at most once; region captures leave it as is.
	/// </summary>
	public bool isResized = false;
	private string kScreenshotPath;
	/// <summary>
	/// Time.time of the last full-screen capture; the resize waits until three seconds after it
	/// before reading the file.
	/// </summary>
	private float m_CurrentTime = 0f;
	private RenderTexture m_renderTex;	
	private Camera m_Camera;
	# endregion
	
	# region Private Method
	void Awake ()
	{
		kScreenshotPath = Application.persistentDataPath + "/" + kScreenshotFileName;
	}
	

	#endregion
	
	
	# region Public Method
	public void SaveBossStageInfo( string StrStageName, string StrStageBoss )
	{
		PlayerPrefs.SetString("KD_STAGE_NAME", StrStageName);
		PlayerPrefs.SetString("KD_STAGE_BOSS", StrStageBoss);
	}
	
	/// <summary>
	/// Always returns two entries, stage name first and boss second, with an empty string for a key
	/// never saved.
	/// </summary>
	public string[] GetBossStageInfo()
	{
		string[] info = new string[2];	
		if( PlayerPrefs.HasKey("KD_STAGE_NAME") )
			info[0] = PlayerPrefs.GetString("KD_STAGE_NAME");
		else
			info[0] = string.Empty;
	
		if( PlayerPrefs.HasKey("KD_STAGE_BOSS") )
			info[1] = PlayerPrefs.GetString("KD_STAGE_BOSS");
		else
			info[1] = string.Empty;
		
		return info;
	}
	public void CaptureScreenshot(ShareStage stage)
	{
		// The stage is not used; null resolves to the int[] overload because an enum cannot be
		// null, so this is a full-screen capture.
		if( isNeedShare )
			CaptureScreenshot(null);
	}

	public void ShareMsgwithImg(ShareStage stage, string[] StrAgs=null)
	{
		if( isNeedShare )
		{
			isNeedShare = false;
			Coroutine resize = null;
			if( !isResized )
			{
				// The resize coroutine runs on after this call returns; the share below waits for it.
				resize = StartCoroutine(ResizeScreenshot());
				isResized = true;
			}
			LangManager LM = Globals.Instance.LangManager;
			// Random.Range with ints excludes 10, so 6 to 9 give idx 0 (four chances in ten) and 0
			// to 5 give idx 1.
			int idx = Random.Range(0,10)>5? 0:1;
			string strMsg = string.Empty;
			switch( stage )
			{
				case ShareStage.STAGE_GACHA:
				case ShareStage.STAGE_PVP_9WIN:
				case ShareStage.STAGE_CONQUER:
					// Message ids are laid out from 172 with two per stage value, e.g.
					// STAGE_CONQUER (5) with idx 1 gives 183; the enum values must keep their
					// numbers for this to match the language table.
					strMsg = LM.GetString((int)stage * 2 + 172 + idx);
					break;
				case ShareStage.STAGE_DEFEAT_BOSS:
				case ShareStage.STAGE_RANK_UP:
				case ShareStage.STAGE_10LEVEL_UP:
					strMsg = LM.GetStringWithArgs( (int)stage * 2 + 172 + idx, StrAgs );
					break;
			}
			Utility.DebugLogWarning(">>> ShareMsgwithImg : "+stage);
			StartCoroutine(ShareAfterResize(resize, strMsg));
	
		}
	}

	IEnumerator ShareAfterResize(Coroutine resize, string strMsg)
	{
		// Yielding a Coroutine suspends this one until the resize finishes, so the share sends the
		// shrunk file.
		if( resize != null )
			yield return resize;
		ExternAPIProxy.ShareMessageAndImageWithFriends( strMsg, kScreenshotPath );
	}
	
	/// <summary>
	/// Captures the screenshot.
	/// </summary>
	public void CaptureScreenshot( int[] imgInfo=null )
	{
		
		if( imgInfo == null )
		{
			Application.CaptureScreenshot(kScreenshotFileName);
			isResized = false;
			m_CurrentTime = Time.time;
		}
		else
		{
			// imgInfo holds x, y, width and height, with y measured from the top of the screen; it
			// needs at least four entries.
			Utility.DebugLogWarning(">>> x:"+imgInfo[0]+" y:"+imgInfo[1]+" w:"+
					imgInfo[2]+" h:"+imgInfo[3]);
			m_renderTex = new RenderTexture(Screen.width, Screen.height, 0);
			m_Camera = NGUITools.FindCameraForLayer(0);

			RenderTexture.active = m_renderTex;
			m_Camera.targetTexture = m_renderTex;
			m_Camera.Render();
			
			StartCoroutine(Texture2DBuild(imgInfo));
		}
	}
	
	/// <summary>
	/// Create Texture2D( (0, viewer.y-clickEvent.y-size.y), (x, clickEvent.y) ) data
	/// </summary>
	IEnumerator Texture2DBuild( int[] imgInfo )
	{
		
		// Waiting for the end of the frame lets rendering finish before the pixels are read.
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D(imgInfo[2], imgInfo[3], TextureFormat.RGB24, false);
		// ReadPixels counts rows from the bottom, so the top-based y is flipped: with screen
		// height 1920, y 100 and height 400, reading starts at row 1420.
		tex.ReadPixels(new Rect(imgInfo[0], (Screen.height-imgInfo[1]-imgInfo[3]), imgInfo[2], imgInfo[3]), 0, 0);
		tex.Apply();
		
		// Encode texture into PNG
		byte[] bytes = tex.EncodeToPNG();
		
		// write to file
		File.WriteAllBytes(kScreenshotPath, bytes);		
		
		m_Camera.targetTexture = null;
		RenderTexture.active = null; 
		Destroy(m_renderTex);
		Destroy(tex);
	}
	
	private IEnumerator ResizeScreenshot()
	{
		if( Screen.height <= 1024 )
			yield break;
		

		Utility.DebugLogWarning(">>> start to resize screen shot");
		float interval = Time.time - m_CurrentTime;
		// Example: captured at 10.0 s and shared at 11.2 s gives a 1.8 s wait; after three seconds
		// there is no wait.
		if( interval < 3 )
			yield return new WaitForSeconds(3f-interval);
		
		float scaleFactor = 1024f/Screen.height;
		
		string imgUrl = "file://" + kScreenshotPath;
		WWW loader = new WWW(imgUrl);
		yield return loader;
		// On a load error the file is not rewritten and the share sends it as captured.
		if (loader.error != null) {
		} else {
			Texture2D loaded = loader.texture;
			Texture2D newScreenshot = ScaleTextureBilinear(loaded, scaleFactor);			
			
			// Encode texture into PNG
			byte[] bytes = newScreenshot.EncodeToPNG();
			
			// write to file
			File.WriteAllBytes(kScreenshotPath, bytes);			
			Destroy(loaded);
			Destroy(newScreenshot);
		}
		
	}

    private Texture2D ScaleTextureBilinear(Texture2D originalTexture, float scaleFactor) {
        Texture2D newTexture = new Texture2D(Mathf.CeilToInt(originalTexture.width * scaleFactor), Mathf.CeilToInt(originalTexture.height * scaleFactor));
        // Each target pixel maps back to the source by the inverse factor: at 0.5, target x 3
        // samples source x 6.
        float scale = 1.0f/scaleFactor;
        int maxX = originalTexture.width - 1;
        int maxY = originalTexture.height - 1;
        for (int y = 0; y < newTexture.height; y++) {
            for (int x = 0; x < newTexture.width; x++) {
                // Bilinear Interpolation
                float targetX = x * scale;
                float targetY = y * scale;
 
                int x1 = Mathf.Min(maxX, Mathf.FloorToInt(targetX));
                int y1 = Mathf.Min(maxY, Mathf.FloorToInt(targetY));
                int x2 = Mathf.Min(maxX, x1 + 1);
                int y2 = Mathf.Min(maxY, y1 + 1);
 
                // The fractional part weights the next pixel: targetX 6.4 gives x1 6, x2 7 and
                // xWeight 0.4.
                float xWeight = targetX - x1;
                float yWeight = targetY - y1;

                float xMinusWeight = (1f - xWeight);
                float yMinusWeight = (1f - yWeight);

                float bilinear1 = xMinusWeight * yMinusWeight;
                float bilinear2 = xWeight * yMinusWeight;
                float bilinear3 = xMinusWeight * yWeight;
                float bilinear4 = xWeight * yWeight;

                Color c1 = originalTexture.GetPixel(x1, y1);
                Color c2 = originalTexture.GetPixel(x2, y1);
                Color c3 = originalTexture.GetPixel(x1, y2);
                Color c4 = originalTexture.GetPixel(x2, y2);

    			Color newColor = new Color(
    				Mathf.Clamp01(c1.r * bilinear1 + c2.r * bilinear2 + c3.r * bilinear3 + c4.r * bilinear4),
    				Mathf.Clamp01(c1.g * bilinear1 + c2.g * bilinear2 + c3.g * bilinear3 + c4.g * bilinear4),
    				Mathf.Clamp01(c1.b * bilinear1 + c2.b * bilinear2 + c3.b * bilinear3 + c4.b * bilinear4),
    				Mathf.Clamp01(c1.a * bilinear1 + c2.a * bilinear2 + c3.a * bilinear3 + c4.a * bilinear4)
    			);
                // Set Pixel
                newTexture.SetPixel(x, y, newColor);
            }
        }
        return newTexture;
    }
    #endregion
	
}
