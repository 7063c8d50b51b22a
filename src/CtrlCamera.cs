/*
 * Runs a camera scene that shows a live webcam feed, captures the screen as a still and passes
 * confirmed textures back through static fields before loading the play_questions scene. Start
 * reads play_questions.maxNumFotos to pick single or multi mode, then refreshes the UI and starts
 * the webcam. Each capture runs saveFoto inside a wrapping coroutine, after which a confirm
 * handler keeps the texture or a cancel handler destroys it and returns to the live feed. In multi
 * mode navSelectFotos holds one slot per photo plus a trailing empty slot, and selecting a slot
 * switches between preview and capture. Every cameraState change is followed by
 * showHide_cameraState so the buttons and panels match it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[System.Serializable]
public class CtrlCamera : MonoBehaviour
{
	[Header("Camera Single")]
	public RawImage camera_screen;
	public RawImage imgPreviewPhoto;
	public GameObject btn_TakeFotoSingle;
	public GameObject panel_OkCancelSingleFoto;
	
	[Space(2)]
	[Header("Camera Multi")]
	public NavSelector navSelectFotos;
	public GameObject btn_TakeFotoMulti;
	public GameObject panel_OkCancelMultiFoto;
	public Button btn_DeleteFoto;
	public Button btn_ConfirmMultiAnswer;
	
	[System.NonSerialized]
	public static Texture2D freshFotoTex;
	[System.NonSerialized]
	public static System.Collections.Generic.List<Texture2D> freshFotosTex;
	
	WebCamTexture m_WebCamTexture;
	int maxNumFotos;
	/// <summary>
	/// Slot last chosen through onSelectFoto, and -1 until one is chosen; confirmMultiFoto and
	/// onClick_DeleteFoto act on it.
	/// </summary>
	int currentFotoIndex = -1;
	
	
	[System.NonSerialized]
	public static CameraState cameraState = CameraState.NONE;
	
	public virtual void Start ()
	{
		play_questions.returnFromCamera = true;
		
		maxNumFotos = play_questions.maxNumFotos;
		// A maxNumFotos of 1 or less uses the single flow; above 1 the strip is reset and seeded
		// with one empty slot whose selection calls onSelectFoto.
		if( maxNumFotos > 1 )
		{
			cameraState = CameraState.TIRA_MULTI_FOTO;
			navSelectFotos.clear();
			navSelectFotos.addEmptyFoto(  delegate(int i) { onSelectFoto(i); } );
		}
		else
			cameraState = CameraState.TIRA_FOTO;
		
		showHide_cameraState();
		
		startCamera();
	}
	
	public virtual void Update ()
    {
		if( Input.GetKeyDown(KeyCode.Escape) )
			onClick_closeCamera();
		
		if( m_WebCamTexture != null )
		{
			if( m_WebCamTexture.isPlaying )
			{
				// For an angle above 90, such as 180 or 270, the live screen's z is set to 180
				// only in a capture state, so a still shown for confirmation or preview stays at
				// 0, while the preview image is set to 180 in every state.
				if( (m_WebCamTexture.videoRotationAngle) > 90 )
				{
					if( (cameraState == CameraState.TIRA_FOTO) || (cameraState == CameraState.TIRA_MULTI_FOTO) )
					{
						Quaternion screenRot = camera_screen.transform.rotation;
						screenRot.z = 180;
						camera_screen.transform.rotation = screenRot;
					}
					else
					{
						Quaternion screenRot = camera_screen.transform.rotation;
						screenRot.z = 0;
						camera_screen.transform.rotation = screenRot;
					}
					
					Quaternion previewRot = imgPreviewPhoto.transform.rotation;
					previewRot.z = 180;
					imgPreviewPhoto.transform.rotation = previewRot;
				}
				else
				{
					Quaternion screenRot = camera_screen.transform.rotation;
					screenRot.z = 0;
					camera_screen.transform.rotation = screenRot;
					
					Quaternion previewRot = imgPreviewPhoto.transform.rotation;
					previewRot.z = 0;
					imgPreviewPhoto.transform.rotation = previewRot;
				}
			}
		}
    }
	
	public virtual void showHide_cameraState ()
	{
		btn_DeleteFoto.gameObject.SetActive(cameraState == CameraState.PREVIEW_MULTI_FOTO);
		// The strip keeps a trailing empty slot until full, so a count above 1 means at least one
		// photo is stored; the button hides while a new shot awaits confirmation.
		btn_ConfirmMultiAnswer.gameObject.SetActive(navSelectFotos.count() > 1 && cameraState != CameraState.CONFIRMA_MULTI_FOTO);
		
		btn_TakeFotoSingle.SetActive(cameraState == CameraState.TIRA_FOTO);
		panel_OkCancelSingleFoto.gameObject.SetActive(cameraState == CameraState.CONFIRMA_FOTO);
		
		btn_TakeFotoMulti.SetActive(cameraState == CameraState.TIRA_MULTI_FOTO );
		panel_OkCancelMultiFoto.gameObject.SetActive(cameraState == CameraState.CONFIRMA_MULTI_FOTO);
		
		navSelectFotos.gameObject.SetActive(cameraState == CameraState.TIRA_MULTI_FOTO || cameraState == CameraState.PREVIEW_MULTI_FOTO );
	}
	
	public virtual void onClick_closeCamera ()
	{
		closeCamera();
	}
	
	public virtual void closeCamera ()
	{
		camera_screen.texture = Texture2D.whiteTexture; // avoid the last frame artifact
		
		navSelectFotos.dispose();
		
		if( freshFotoTex != null )
		{
			Destroy(freshFotoTex);
			freshFotoTex = null;
		}
		
		cameraState = CameraState.NONE;
		
		stopCamera();
		SceneManager.LoadScene("play_questions");
	}
	
	public virtual void stopCamera ()
	{
		// Only a playing texture is stopped and destroyed; one that exists but is not playing is
		// kept.
		if( (m_WebCamTexture != null) && m_WebCamTexture.isPlaying)
		{
			m_WebCamTexture.Stop();
			Destroy(m_WebCamTexture);
			m_WebCamTexture = null;
		}
	}
	
	public virtual void startCamera ()
	{
		print("attempt enable camera");
		string cameraName = null;
		// Every device name is stored as a fallback, so with no rear camera the last listed device
		// is used, and with no devices cameraName stays null.
		foreach(var device in WebCamTexture.devices)
		{
			print("foundCamera:"+device.name+" front? "+device.isFrontFacing);
			
			if( !device.isFrontFacing ) // pick the first rear facing camera
			{
				cameraName = device.name;
				break; // found a match for the camera preference we want, stop looking
			}
			cameraName = device.name;
		}
		print("cameraName:"+cameraName);
		
		// An existing texture is reused; a new one requests screen size at 6 frames per second.
		if( m_WebCamTexture == null )
			m_WebCamTexture = new WebCamTexture(cameraName,Screen.width,Screen.height,6);
		camera_screen.texture = m_WebCamTexture;
		
		print("cameraPlay Texture:"+(m_WebCamTexture != null));
		m_WebCamTexture.Play();
		print("cameraPlay Is:"+m_WebCamTexture.isPlaying);
	}
	
	public virtual IEnumerator saveFoto ()
	{
		imgPreviewPhoto.texture = m_WebCamTexture;
		freshFotoTex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		imgPreviewPhoto.gameObject.SetActive(true);
		
		// After the frame has rendered, the whole screen is read back, so the still holds the live
		// feed on imgPreviewPhoto plus any UI drawn over it, e.g. 1080x1920 RGB24 with no mipmaps.
		yield return new WaitForEndOfFrame();
		
		freshFotoTex.ReadPixels(new Rect(0,0,Screen.width,Screen.height), 0,0);
		freshFotoTex.Apply(false);
		
		imgPreviewPhoto.gameObject.SetActive(false);
	}
	
	public virtual void onClick_TakeFoto ()
	{
		StartCoroutine( takePhoto() );
	}
	
	public virtual IEnumerator takePhoto ()
	{
		// Waits for saveFoto to finish so freshFotoTex holds pixels before it replaces the live
		// feed.
		yield return StartCoroutine( saveFoto() );
		
		camera_screen.texture = freshFotoTex;
		cameraState = CameraState.CONFIRMA_FOTO;
		showHide_cameraState();
	}
	
	public virtual void onClick_CancelFoto ()
	{
		CancelFoto();
	}
	
	public virtual void CancelFoto ()
	{
		camera_screen.texture = m_WebCamTexture;
		Destroy(freshFotoTex);
		freshFotoTex = null;
		cameraState = CameraState.TIRA_FOTO;
		showHide_cameraState();
	}
	
	public virtual void onClick_ConfirmFoto ()
	{
		// Unlike closeCamera, this leaves freshFotoTex alive, so it is still set after the scene
		// load.
		camera_screen.gameObject.SetActive(false);
		cameraState = CameraState.TIRA_FOTO;
		
		stopCamera();
		SceneManager.LoadScene("play_questions");
	}
	
	//MULTI-PHOTO functions
	
	public virtual void onClick_TakeFotoMulti ()
	{
		StartCoroutine( takeFotoMulti() );
	}
	
	public virtual IEnumerator takeFotoMulti ()
	{
		yield return StartCoroutine( saveFoto() );
		
		camera_screen.texture = freshFotoTex;
		cameraState = CameraState.CONFIRMA_MULTI_FOTO;
		showHide_cameraState();
	}
	
	public virtual void onClick_CancelFotoMulti ()
	{
		camera_screen.texture = m_WebCamTexture;
		Destroy(freshFotoTex);
		freshFotoTex = null;
		cameraState = CameraState.TIRA_MULTI_FOTO;
		showHide_cameraState();
	}
	
	public virtual void onClick_ConfirmFotoMulti ()
	{
		confirmMultiFoto();
	}
	
	public virtual void confirmMultiFoto ()
	{
		// The still fills the selected slot. With maxNumFotos 3, confirms fill slots 0 and 1 and
		// each appends an empty slot; the third fills slot 2, count reaches 3, and the view
		// previews currentFotoIndex.
		navSelectFotos.setCurrentFoto(freshFotoTex);
		
		if( navSelectFotos.count() < maxNumFotos )
		{
			NavItem item = navSelectFotos.addEmptyFoto(  delegate(int i) { onSelectFoto(i); } );
			navSelectFotos.setPos (item.index);
		}
		else
		{
			onSelectFoto(currentFotoIndex); // back to looking at photo preview I just took
		}
	}
	
	public virtual void onSelectFoto (int i)
	{
		currentFotoIndex = i;
		// A slot holding a texture is previewed; an empty slot (null) shows the live feed for
		// capturing.
		Texture2D tex = navSelectFotos.getFoto(i);
		
		if( tex != null )
		{
			camera_screen.texture = tex;
			cameraState = CameraState.PREVIEW_MULTI_FOTO;
		}
		else
		{
			camera_screen.texture = m_WebCamTexture;
			cameraState = CameraState.TIRA_MULTI_FOTO;
		}
		
		showHide_cameraState();
	}
	
	public virtual void onClick_DeleteFoto ()
	{
		navSelectFotos.removeFoto(currentFotoIndex);
		
		// If the last slot holds a photo, the strip has no empty slot left, which happens when it
		// was full, so one is appended.
		Texture2D tex = navSelectFotos.getFoto(navSelectFotos.count() - 1);
		if( tex != null ) // no empty slot at the end for adding a new foto, so add it back
			navSelectFotos.addEmptyFoto(  delegate(int i) { onSelectFoto(i); } );
	}
	
	public virtual void onClick_confirmMultiAnswer ()
	{
		confirmMultiAnswer();
	}
	
	public virtual void confirmMultiAnswer ()
	{
		camera_screen.gameObject.SetActive(false);
		// The list is taken before clear so it is still held in the static field after the scene
		// load.
		freshFotosTex = navSelectFotos.getFotos();
		navSelectFotos.clear();
		
		cameraState = CameraState.TIRA_MULTI_FOTO;
		
		stopCamera();
		SceneManager.LoadScene("play_questions");
	}
}
