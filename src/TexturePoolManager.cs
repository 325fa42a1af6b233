using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Loads textures through Resources with one load a path, and counts each path's users: an owner
/// counts once however often it asks. The texture is unloaded when its last user releases it. A
/// missing texture calls back with null.
/// </summary>
public class TexturePoolManager : MonoBehaviour
{
	class PooledTexture
	{
		public Texture2D texture;
		public bool loaded;
		public EB.Action<Texture2D> callbacks;
		public readonly List<Object> users = new List<Object>();
	}

	public static TexturePoolManager Instance;

	readonly Dictionary<string, PooledTexture> _pool = new Dictionary<string, PooledTexture>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Calls back once the texture has loaded, while the owner lives.</summary>
	public void LoadTexture(string path, Object owner, EB.Action<Texture2D> callback)
	{
		if (!_pool.TryGetValue(path, out PooledTexture pooled))
		{
			_pool[path] = pooled = new PooledTexture();
			StartCoroutine(Load(path, pooled));
		}
		if (!pooled.users.Contains(owner))
		{
			pooled.users.Add(owner);
		}
		callback = EB.SafeAction.Wrap(owner, callback);
		if (pooled.loaded)
		{
			callback(pooled.texture);
		}
		else
		{
			pooled.callbacks += callback;
		}
	}

	IEnumerator Load(string path, PooledTexture pooled)
	{
		ResourceRequest request = Resources.LoadAsync(path, typeof(Texture2D));
		yield return request;
		pooled.texture = request.asset as Texture2D;
		pooled.loaded = true;
		pooled.callbacks?.Invoke(pooled.texture);
		pooled.callbacks = null;
	}

	/// <summary>One user less: the owner given, else a user that is gone, else the last.</summary>
	public void ReleaseTexture(string path, Object owner = null)
	{
		if (!_pool.TryGetValue(path, out PooledTexture pooled) || pooled.users.Count == 0)
		{
			return;
		}
		pooled.users.Remove(owner ?? pooled.users.FirstOrDefault(u => !u) ?? pooled.users.Last());
		if (pooled.users.Count == 0)
		{
			_pool.Remove(path);
			if (pooled.texture != null)
			{
				Resources.UnloadAsset(pooled.texture);
			}
		}
	}
}
