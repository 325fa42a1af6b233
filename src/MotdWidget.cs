/*
 * Shows a carousel of messages taken from MOTDStateManager in Start, each pairing a texture with
 * title, message and call-to-action text. Arrow taps, a drag end and a timed advance from Update
 * all go through UpdateScreenWithMOTD, which picks an index with UpdateMotd and sets the texture
 * path on the UITextureRef. The work finishes in TextureLoaded, which swaps the text and scroll
 * dots, optionally between fade-out and fade-in transitions. mTextureLoading blocks new requests
 * while a load is pending, and mUserClicked blocks input and the timer until a message is shown.
 * Messages whose texture fails to load are removed and the dots are rebuilt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EB;
using UI;
using EB.Sparx;

public class MotdWidget : MonoBehaviour
{
	#region PRIVATE MEMBER VARIABLES
	private GameObject _messageText;
	private GameObject _callToActionButton;
	private UITextureRef _textureRef;
	private GameObject _titleLabelObj;
	private GameObject _leftArrow;
	private GameObject _rightArrow;
	private GameObject _imageRefObj;
	private GameObject _draggerObj;

	private UILabel _callToActionLabel;
	private UILabel _messageTextLabel;
	private UILabel _titleLabel;

	/// <summary>
	/// Copied in Start from the state manager; entries are removed from this copy when their
	/// texture fails to load.
	/// </summary>
	private List<MOTDData> mMOTDs = new List<MOTDData>();
	private MOTDData mMOTDData;

	/// <summary>
	/// Counted in frames: Update checks the elapsed time only once every this many frames, so at 60
	/// frames per second the check runs about once a second.
	/// </summary>
	private bool mRequestedTextureLoad;
	private int mMotdIndex;

	private const int mCheckTimerExpiryInterval = 60;

	/// <summary>
	/// Set when a texture loads successfully, before any transition, so the auto-advance delay is
	/// measured from the load.
	/// </summary>
	private DateTime mTextureLoadedTime;
	private int mFrameIndex;
	private object mUserClickLock = new object();
	/// <summary>
	/// Acts as a busy flag: it is set by arrow or drag input and cleared once the new message has
	/// been displayed, and while it is set Update does nothing.
	/// </summary>
	private bool mUserClicked;
	private bool mTextureLoading;

	private List<UIDependency> _dependencies;
	private bool _dependenciesReady = false;

	#endregion //PRIVATE MEMBER VARIABLES

	#region PUBLIC MEMBER VARIABLES
	public GameObject _scrollDotPrefab;
	public Color _scrollDotActiveColor;
	public Color _scrollDotInactiveColor;

	public float _scrollDotOffset = 14f;
	private List<GameObject> _scrollDots = new List<GameObject>();
	#endregion

	#region PRIVATE FUNCTIONS
	private UITransition.Transition _fadeOutTransition;
	private UITransition.Transition _fadeInTransition;

	void Awake()
	{
		CacheReferences();

		// The bottom alignment group supplies the UI dependencies; nothing reads labels or
		// requests a texture until they report ready.
		AlignUIElements alignment = EB.Util.FindComponent<AlignUIElements>(gameObject, "BottomAlign");
		_dependencies = EB.UIUtils.GetUIDependencies(alignment);

		// Additional dependencies
		EB.UIUtils.WaitForUIDependencies(
			EB.SafeAction.Wrap(this, OnUIDependenciesReady),
			_dependencies);
	}

	void OnUIDependenciesReady()
	{
		_callToActionLabel = EB.Util.FindComponent<UILabel>(_callToActionButton);

		SharedComponentButtonInputHandler widgetHandler = EB.Util.FindComponent<SharedComponentButtonInputHandler>(_callToActionButton);
		// The button's label and click handler are only looked up here, once the dependencies are
		// ready.
		widgetHandler.onClick += EB.SafeAction.Wrap(this, (GameObject obj) => { UIAudioManager.Instance.PlayAudio("ff7_ui_button_back", AudioEmitter.PlayMode.OneShot); CallToActionClicked(); });

		_dependenciesReady = true;
		// Start may already have asked for the first message and been turned away because the
		// dependencies weren't ready; this call makes the first request in that case.
		UpdateScreenWithMOTD(false);
	}

	void Start()
	{
		mMOTDs = new List<MOTDData>(MOTDStateManager.Instance.GetMOTDs());

		if (mMOTDs.Count > 0)
		{
			mMOTDData = mMOTDs[0];
		}
		else
		{
			mMOTDData = null;
			EB.Debug.LogError("no MOTDs found");
			// With no messages the widget disables itself, and none of the input handlers below
			// are attached.
			this.gameObject.SetActive(false);
			return;
		}

		_textureRef.onReadyCallback = TextureLoaded;
		_textureRef.ShowMissingTexture = false;

		// Left clicked
		BasicInputHandler leftClickable = EB.Util.FindComponent<BasicInputHandler>(_leftArrow);
		leftClickable.EventListener.onClick+= EB.SafeAction.Wrap(this, (GameObject obj) =>
		{
			lock (mUserClickLock)
			{
				if (mUserClicked)
				{
					return;
				}
				mUserClicked = true;
			}
			EB.Debug.Log("LeftArrow clicked");

			UIAudioManager.Instance.PlayAudio("ff7_ui_button_next", AudioEmitter.PlayMode.OneShot);

			if (!mTextureLoading)
			{
				EB.Debug.Log("LeftArrow clicked - no texture loading - so submitting request");

				// The arrow moves the index itself and passes false, so UpdateMotd only wraps the
				// index and does not advance it again.
				--mMotdIndex;

				UpdateScreenWithMOTD(false);
			}
		});

		// Right clicked
		BasicInputHandler rightClickable = EB.Util.FindComponent<BasicInputHandler>(_rightArrow);
		rightClickable.EventListener.onClick += EB.SafeAction.Wrap(this, (GameObject obj) =>
		{
			lock (mUserClickLock)
			{
				if (mUserClicked)
				{
					return;
				}
				mUserClicked = true;
			}
			EB.Debug.Log("RightArrow clicked");

			UIAudioManager.Instance.PlayAudio("ff7_ui_button_next", AudioEmitter.PlayMode.OneShot);

			if (!mTextureLoading)
			{
				EB.Debug.Log("RightArrow clicked - no texture loading - so submitting request");

				++mMotdIndex;

				UpdateScreenWithMOTD(false);
			}
		});

		BasicInputHandler draggerClickable = EB.Util.FindComponent<BasicInputHandler>(_draggerObj);
		// Only the latest drag delta is kept, and the drag end uses its sign to choose a
		// direction.
		draggerClickable.EventListener.onDrag += EB.SafeAction.Wrap(this, (GameObject obj, Vector2 delta) => {
			_dragDelta = delta;
		});
		draggerClickable.EventListener.onDragEnd += EB.SafeAction.Wrap(this, (GameObject obj) =>
		{
			lock (mUserClickLock)
			{
				if (mUserClicked)
				{
					return;
				}
				mUserClicked = true;
			}
			if (!mTextureLoading)
			{
				// go left
				if (_dragDelta.x > 0.0f)
				{
					--mMotdIndex;
				}
				// go right
				else
				{
					++mMotdIndex;
				}
				UpdateScreenWithMOTD(false);
			}
		});
		// Does nothing if the dependencies aren't ready yet; OnUIDependenciesReady repeats the
		// request later.
		UpdateScreenWithMOTD(false);
		// Setup the Scroll Dots
		SetupScrollDots();
	}

	private Vector2 _dragDelta = Vector2.zero;

	private void SetupScrollDots()
	{
		GameObject dotParent = EB.Util.GetObjectExactMatch(gameObject, "ScrollDots");
		if(_scrollDotPrefab != null && dotParent != null)
		{
			// Kill old dots
			foreach(GameObject dot in _scrollDots){
				// Old dots are destroyed first, so calling this again after a removal leaves one
				// dot per remaining message.
				Destroy(dot);
			}
			_scrollDots.Clear();

			// Calculate initial position
			float startingX = ((mMOTDs.Count - 1) * _scrollDotOffset) / 2.0f;
			for(int i = 0; i < mMOTDs.Count; i++)
			{
				GameObject scrollDot = Instantiate(_scrollDotPrefab);
				scrollDot.transform.parent = dotParent.transform;
				scrollDot.transform.localPosition = new Vector3(_scrollDotOffset * i - startingX, 0.0f, 0.0f);
				scrollDot.transform.localScale = Vector3.one;
				scrollDot.name = "ScrollDot" + i;
				_scrollDots.Add(scrollDot);
			}
		}
	}

	// Used by invalidator
	public void Init(UITransition.Transition fadeIn, UITransition.Transition fadeOut)
	{
		// Both transitions must be set for the fade path in TextureLoaded; if either is null, the
		// text swaps at once.
		_fadeInTransition = fadeIn;
		_fadeOutTransition = fadeOut;
	}

	void Update()
	{
		if (mUserClicked)
		{
			return;
		}
		mFrameIndex++;
		if (mFrameIndex == mCheckTimerExpiryInterval)
		{
			mFrameIndex = 0;
            TimeSpan span = DateTime.Now - mTextureLoadedTime;
			// The timed advance passes true, so UpdateMotd moves to the next message.
			if (span.TotalSeconds >= Tuning.Instance.MOTDScreenUpdateFrequencyInSeconds)
			{
				EB.Debug.Log("MOTDCycle_Popup.Update(): update texture");

				UpdateScreenWithMOTD(true);
			}
		}
	}

	void OnDestroy()
	{
		if (_textureRef != null)
		{
			// Clearing the path stops this widget's texture from being kept on the shared
			// reference after it is gone.
			_textureRef.baseTexturePath = null;
		}
	}

	void ValidateMotdIndex()
	{
		// Wraps by one step in either direction: with 3 messages, index 3 becomes 0 and -1 becomes
		// 2.
		if (mMotdIndex >= mMOTDs.Count)
		{
			mMotdIndex = 0;
		}
		else if (mMotdIndex < 0)
		{
			mMotdIndex = mMOTDs.Count - 1;
		}
	}

	void TriggerUpdateAndRemoveCurrentMotd()
	{
		EB.Debug.Log("MOTDCycle_Popup.TriggerUpdateAndRemoveCurrentMotd(): removing " + mMOTDData.mTexturePath + " from our mMOTDs");
		mMOTDs.Remove(mMOTDData);
		mUserClicked = false;
		// Sets the frame counter one short of the interval, so the next Update does the expiry
		// check straight away. The index steps back one, so the advance at that check lands on
		// the message after the removed one.
		--mMotdIndex;
		mFrameIndex = mCheckTimerExpiryInterval - 1;

		SetupScrollDots();
	}

	void TextureLoaded()
	{
		// Callbacks that arrive before setup finishes, or after the path was cleared, are ignored.
		if (!_dependenciesReady || string.IsNullOrEmpty(_textureRef.baseTexturePath))
		{
			EB.Debug.LogWarning("not yet ready - ignoring this TextureLoaded callback");
			return;
		}

		// A load that finishes after a newer path was requested doesn't match the current message
		// and is dropped; only the matching load clears mTextureLoading.
		if (_textureRef.baseTexturePath != mMOTDData.mTexturePath)
		{
			EB.Debug.LogWarning("base Texture path is not the same as what we wanted to load, ignoring");
			return;
		}

		if (mMOTDData == null)
		{
			EB.Debug.LogError("mMOTDData is now null, how did that happen?");

			mTextureLoading = false;
			mUserClicked = false;

			_titleLabel.text = string.Empty;
			_messageTextLabel.text = string.Empty;
			_callToActionButton.SetActive(false);
			_callToActionLabel.text = string.Empty;

			return;
		}

		EB.Debug.Log("MOTDCycle_Popup.TextureLoaded(): " + mMOTDData.mTexturePath);

		mTextureLoading = false;

		if (_textureRef.mainTexture == null)
		{
			UnityEngine.Debug.LogWarning("textureRef was trying to load: " + _textureRef.baseTexturePath);
			EB.Debug.LogWarning("MOTDCycle_Popup.TextureLoaded(): failed to load texture from path: " + mMOTDData.mTexturePath);

			// A missing texture and the fallback texture below both remove the message, so the
			// carousel moves past it.
			TriggerUpdateAndRemoveCurrentMotd();

			return;
		}

		// Just wait for the good ones, thanks.
		if (_textureRef.MissingTextureLoaded)
		{
			EB.Debug.LogWarning("MOTDCycle_Popup.TextureLoaded(): we ended up with the Missing texture for: " + mMOTDData.mTexturePath);

			TriggerUpdateAndRemoveCurrentMotd();

			return;
		}

		mTextureLoadedTime = DateTime.Now;

		if (_fadeOutTransition != null && _fadeInTransition != null)
		{
			_fadeOutTransition.Play(EB.SafeAction.Wrap(this, () =>
			{
				// Update scroll dots
				UpdateScrollDots();
				SwapText();
				_fadeInTransition.Play(EB.SafeAction.Wrap(this, () =>
				{
					// Input is accepted again only after the fade-in has finished.
					mUserClicked = false;
				}));
			}));
		}
		else
		{
			// Update scroll dots
			UpdateScrollDots();
			SwapText();
			mUserClicked = false;
		}
	}

	void SwapText()
	{
		if (!string.IsNullOrEmpty(mMOTDData.mTitle))
		{
			_titleLabel.text = mMOTDData.mTitle.ToUpper();
		}
		else
		{
			_titleLabel.text = string.Empty;
		}

		if (!string.IsNullOrEmpty(mMOTDData.mMessageText))
		{
			_messageTextLabel.text = mMOTDData.mMessageText;
		}
		else
		{
			_messageTextLabel.text = string.Empty;
		}

		if (!string.IsNullOrEmpty(mMOTDData.mActionText))
		{
			// The title and action text are shown upper-cased. When there is no action text the
			// button is hidden, and its old label text is left as it was.
			_callToActionLabel.text = mMOTDData.mActionText.ToUpper();
			_callToActionButton.SetActive(true);
		}
		else
		{
			_callToActionButton.SetActive(false);
		}
	}

	void UpdateMotd(bool incrementMotdIndex = true)
	{
		if (mMOTDs == null || mMOTDs.Count == 0)
		{
			return;
		}

		// Is this an external motd request
		if (incrementMotdIndex)
		{
			mMotdIndex++;
		}
		ValidateMotdIndex();

		EB.Debug.Log("UpdateMotd(): " + mMOTDs.Count + " index: " + mMotdIndex);

		// Only this assignment changes the current message. With an empty list the method returns
		// first, and the previous mMOTDData stays in place.
		mMOTDData = mMOTDs[mMotdIndex];
	}

	void UpdateScreenWithMOTD(bool incrementMotdIndex = true)
	{
		if (!_dependenciesReady ||
            mTextureLoading)
		{
			return;
		}

		if (_textureRef == null)
		{
			EB.Debug.LogWarning("MOTDCycle_Popup: wasn't able to find our UITextureRef");
			return;
		}

		// multiple texture
		UpdateMotd(incrementMotdIndex);

		if (mMOTDData == null)
		{
			return;
		}

		// The flag is set before the path is assigned, and it stays set until a TextureLoaded call
		// for this same path.
		mTextureLoading = true;
		_textureRef.baseTexturePath = mMOTDData.mTexturePath;
	}

	void CacheReferences()
	{
		_callToActionButton = EB.Util.GetObjectExactMatch(gameObject, "CallToActionButton");
		_messageText = EB.Util.GetObjectExactMatch(gameObject, "MessageText");
		_titleLabelObj = EB.Util.GetObjectExactMatch(gameObject, "Title");
		_imageRefObj = EB.Util.GetObjectExactMatch(gameObject, "ImageRef");
		// Assumes an ImageRef object exists; the other lookups only store whatever they return.
		_textureRef = _imageRefObj.GetComponent<UITextureRef>();
		_draggerObj = EB.Util.GetObjectExactMatch(gameObject, "Dragger");

		_leftArrow = EB.Util.GetObjectExactMatch(gameObject, "LeftArrow");
		_rightArrow = EB.Util.GetObjectExactMatch(gameObject, "RightArrow");

		_messageTextLabel = EB.Util.FindComponent<UILabel>(_messageText);
		_titleLabel = EB.Util.FindComponent<UILabel>(_titleLabelObj);

		if (_titleLabel == null)
		{
			EB.Debug.LogWarning("MOTDCycle_Popup couldn't find title UILabel");
		}
	}

	void CallToActionClicked()
	{
		EB.Debug.Log("CallToActionClicked()");

		if (mMOTDData == null || string.IsNullOrEmpty(mMOTDData.mScreen))
		{
			EB.Debug.LogWarning("MOTD Billboard doesn't have a valid url to load!");
			// With no target screen set, the button falls back to the store route.
			Hub.Instance.URLManager.HandleUrl("/gacha/store");
			return;
		}

		Hub.Instance.URLManager.HandleUrl(mMOTDData.mScreen);
	}

	void UpdateScrollDots()
	{
		for(int i = 0; i < _scrollDots.Count; i++)
		{
			// Dots beyond the current message count are left untouched, so any extra dots keep
			// their last tint.
			if(i < mMOTDs.Count)
			{
				if(i == mMotdIndex)
				{
					UIUtils.ApplyTints(_scrollDots[i], string.Empty, _scrollDotActiveColor);
				}
				else
				{
					UIUtils.ApplyTints(_scrollDots[i], string.Empty, _scrollDotInactiveColor);
				}
			}
		}
	}

	#endregion //PRIVATE FUNCTIONS
}
