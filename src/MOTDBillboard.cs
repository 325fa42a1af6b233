using UI;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Cycles message-of-the-day textures and labels on a billboard while the main menu is on top of
/// the screen stack.
/// </summary>
public class MOTDBillboard : MonoBehaviour
{
	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	int					mCheckTimerExpiryInterval = 60;
	int					mNextTimedUpdate = Tuning.Instance.BillboardMOTDUpdateFrequencyInSeconds;

	private Material	mBillboardMaterial;
	private string		mCurrentTextureName;

	List<MOTDData>		mMOTDs;
	int 				mMotdIndex;
	
	UILabel				_motdLabel;
	
	
	HashSet<string>		mLoadedTexturePaths = new HashSet<string>();
	
	/// <summary>
	/// Static, so it is shared by every billboard instance.
	/// </summary>
	static bool keepLooping = true;
	
	// Use this for initialization
	IEnumerator Start()
	{
		mMOTDs = MOTDStateManager.Instance.GetMOTDs();
		
		EB.Debug.Log("MOTDBillboard.Start(): num MOTD's: " + mMOTDs.Count);
		
		if (mMOTDs.Count == 0)
		{
			yield break;
		}
		
		MeshRenderer billboardMeshRenderer = GetComponent<MeshRenderer>();
		if (billboardMeshRenderer == null)
		{
			EB.Debug.LogError("Wasn't able to find MeshRenderer associated with Billboard!!!");
			yield break;
		}
		if (billboardMeshRenderer.material == null)
		{
			EB.Debug.LogError("Wasn't able to find Material on the Billboard MeshRenderer!!!");
			yield break;
		}
		
		SetupInWorldLabel();
		// Reading material gives this renderer its own instance, so texture changes stay on this
		// billboard.
		mBillboardMaterial = billboardMeshRenderer.material;
		
		//Load our first image immediately so do not have to wait until loop starts
		LoadNewTexture();
		
		yield return StartCoroutine(LoopUpdate());
	}
	
	void OnDestroy()
	{
		UnloadAllTextures();
		mBillboardMaterial = null;
	}

	#region Helper functions
	/// <summary>
	/// True only if the named window is on top of the Screen layer stack.
	/// </summary>
	bool IsScreenActive(string screenName = "MainMenu_Screen")
	{
		WindowManager.WindowLayer currentLayer = FastWindowLayer.Screen;
		bool		isActive = false;
		EB.Collections.Stack<WindowManager.WindowInfo> currentScreenStack = WindowManager.Instance.GetStack(currentLayer);
		if(currentScreenStack != null && currentScreenStack.Count > 0)
		{
			WindowManager.WindowInfo currentScreenOnTop = currentScreenStack.Peek();
			if(currentScreenOnTop != null && currentScreenOnTop.name == screenName)
			{
				isActive = true;
			}
		}
		return isActive;
	}
	
	private IEnumerator LoopUpdate()
	{
		while (keepLooping)
		{
			// Reset every pass, so setting mNextTimedUpdate to 0 in TextureLoaded has no effect on
			// the wait.
			mNextTimedUpdate = Tuning.Instance.BillboardMOTDUpdateFrequencyInSeconds;
			
			// Waits first: Start has already loaded the first image.
			yield return new WaitForSeconds(mNextTimedUpdate);
			
			//Check to see whether we're at the corresponding screen or not
			if(IsScreenActive("MainMenu_Screen"))
			{
				LoadNewTexture();
			}
		}
	}
	
	void UnloadAllTextures()
	{
		// Each path is released once; the HashSet keeps repeated loads of one path from being
		// released twice.
		foreach (string textureToUnload in mLoadedTexturePaths)
		{
			TexturePoolManager.Instance.ReleaseTexture(textureToUnload);
		}
	}
	
	void LoadNewTexture()
	{
		//First perform our validation to make sure we have something to attempt to load
		if (mMOTDs == null || mMOTDs.Count == 0)
		{
			return;
		}
		
		if (mMOTDs[mMotdIndex] == null)
		{
			return;
		}
		
		// The index advances only in TextureLoaded after success, so a failed load retries the
		// same MOTD next time.
		mCurrentTextureName = mMOTDs[mMotdIndex].mTexturePath;
		TexturePoolManager.Instance.LoadTexture(mCurrentTextureName,this, TextureLoaded);
		mLoadedTexturePaths.Add(mCurrentTextureName);
	}
	
	void TextureLoaded(Texture2D texture)
	{
		if (mBillboardMaterial == null)
		{
			EB.Debug.LogWarning("MOTDBillboard.TextureLoaded(..): Our Billboard material is unset!");
			return;	
		}
		
		//Early out if we couldn't find the Texture we expected to find
		if (texture == null)
		{
			EB.Debug.LogWarning("MOTDBillboard.TextureLoaded(..): failed to load texture from path: " + mCurrentTextureName);
			
			//Request new image on next update
			mNextTimedUpdate = 0;
			return;
		}
		
		//Set current MOTD to record update to other carousels
		MOTDStateManager.Instance.BillboardMOTD = mMOTDs[mMotdIndex];
		
		mBillboardMaterial.mainTexture = texture;

		//Show proper label
		if(_motdLabel != null)
		{
			_motdLabel.text = mMOTDs[mMotdIndex].mShortDescription;
		}

		
		++mMotdIndex;
		// Wraps to the start, e.g. index 2 of 3 MOTDs goes to 0.
		mMotdIndex %= mMOTDs.Count;
	}
	
	void SetupInWorldLabel()
	{
		// Load an in-world Billboard label prefab
		EB.Assets.LoadAsync("UI/Widgets/MOTDLabel", typeof(GameObject), EB.SafeAction.Wrap(this, (Object loadedAsset) =>
			{
				GameObject assetGameObject = loadedAsset as GameObject;
					
				//Early out
				if(assetGameObject == null)
				{
					EB.Debug.LogError("MOTDBillboard > SetupInWorldLabel > Could load prefab");
					return;
				}
				
				//Create instance
				GameObject label = GameObject.Instantiate(assetGameObject);
				
				//Make our newly created label a child of the Billboard so it moves with the Billboard
				if(label != null)
				{
					label.transform.parent = gameObject.transform;
					
					//And immediately set it to the same position/scale/rotation as the asset loaded
					label.transform.localPosition = assetGameObject.transform.localPosition;
					label.transform.localScale = assetGameObject.transform.localScale;
					label.transform.localRotation = assetGameObject.transform.localRotation;
					
					//Find the UILabel on the newly loaded label
					_motdLabel = EB.Util.FindComponent<UILabel>(label);
					if(_motdLabel == null)
					{
						EB.Debug.LogError("MOTDBillboard > SetupInWorldLabel > Could not find UILabel on prefab");
					}
				}
				else
				{
					EB.Debug.LogError("MOTDBillboard > SetupInWorldLabel > Could not instantiate prefab");
				}
			}),
			true);
	}
	#endregion
		
}
