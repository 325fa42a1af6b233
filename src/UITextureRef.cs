using UnityEngine;

/// <summary>
/// A widget whose texture is loaded by path through the texture pool. Setting the path releases
/// the old texture and loads the new one, then calls onReadyCallback; a missing texture shows the
/// missing-texture image, or nothing when ShowMissingTexture is off.
/// </summary>
public class UITextureRef : UIWidget
{
	public bool ShowMissingTexture = true;
	public EB.Action onReadyCallback;

	string _path;

	public Texture mainTexture { get; private set; }
	public bool MissingTextureLoaded { get; private set; }

	public string baseTexturePath
	{
		get => _path;
		set
		{
			Release();
			_path = value;
			if (!string.IsNullOrEmpty(value))
			{
				TexturePoolManager.Instance.LoadTexture(value, this, texture => { if (value == _path) TextureReady(texture); });
			}
		}
	}

	void TextureReady(Texture2D texture)
	{
		MissingTextureLoaded = texture == null && ShowMissingTexture;
		mainTexture = MissingTextureLoaded ? new Texture2D { name = "MissingTexture" } : texture;
		onReadyCallback?.Invoke();
	}

	void Release()
	{
		if (!string.IsNullOrEmpty(_path))
		{
			TexturePoolManager.Instance.ReleaseTexture(_path, this);
		}
		mainTexture = null;
		MissingTextureLoaded = false;
	}

	void OnDestroy()
	{
		Release();
		_path = null;
	}
}
