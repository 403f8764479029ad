/*
 * Swaps a background plane's texture with its visibility. It starts with the default ground
 * texture, loads a texture when the plane becomes visible and frees it when the plane becomes
 * invisible. The path depends on decor mode and season, and a failed load is retried once with
 * loadDefault set. isLoading lets late callbacks be ignored, and m_bOwnedTexture decides whether a
 * texture is destroyed.
 */
using UnityEngine;

public class OutsidePlaneTexture : MonoBehaviour
{
	/// <summary>
	/// True from a request until its callback; OnBecameInvisible clears it so a late result is
	/// dropped.
	/// </summary>
	private bool isLoading=false;
	/// <summary>
	/// Once set after a failure it stays set; it changes the path only in decor mode.
	/// </summary>
	private bool loadDefault=false;
	private Texture2D currentTex;
	/// <summary>
	/// Copied from the loader's IsOwnedAsset; only owned textures are destroyed here.
	/// </summary>
	private bool m_bOwnedTexture = false;
	
	private void Start()
	{
		renderer.material.mainTexture = Main.Instance.decor.DefaultTextureGround;
	}
	
	/// <summary>
	/// Assigns only when the texture differs, then re-enables the renderer that OnBecameVisible
	/// turned off while loading.
	/// </summary>
	private void applyTex(bool buseCurrent)
	{
		if (buseCurrent)
		{
			if (renderer.material.mainTexture != currentTex)
			{
				renderer.material.mainTexture = currentTex;
			}
		}
		else
		{
			if (renderer.material.mainTexture != Main.Instance.decor.DefaultTextureGround )
			{
				renderer.material.mainTexture = (Main.Instance.decor.DefaultTextureGround );
			}
		}
		this.gameObject.renderer.enabled = true;
	}
	
	private void OnDestroy()
	{
		if(currentTex != null && m_bOwnedTexture)
		{
			Destroy(currentTex);
			currentTex=null;
		}
		
		renderer.material.mainTexture=null;
	}
	private void OnBecameInvisible()
	{
		this.gameObject.renderer.enabled=false;
		
		if(currentTex!=null)
		{
			if(m_bOwnedTexture)
				DestroyImmediate(currentTex, true);
			currentTex=null;
		}
		isLoading = false;
		
		applyTex(false);
	}
	
	private void OnBecameVisible()
	{
		if(currentTex==null)
		{
			if(isLoading==true)
				return;
			
			this.gameObject.renderer.enabled=false;
			
			string ref_path, ref_filename;
			if(!Main.Instance.IsDecorMode)
			{
				// The plane's name is the file name inside a season folder, e.g. season 2 gives
				// "background/android/2/".
				ref_path = "background/android/" + ((int)Main.Instance.GetSeason()).ToString() + "/";
				ref_filename = name;
			}
			else
			{
				if (GUIDecorMode.instance == null || GUIDecorMode.instance.currentDecorName == string.Empty || loadDefault)
				{
					ref_path = "background/default/";
					ref_filename = "background_default";
				}
				else
				{
					ref_path = "background/default/";
					ref_filename = "background_" + GUIDecorMode.instance.currentDecorName;
				}
			}
			
			isLoading=true;
			// Success and failure share this callback; obj.error tells them apart.
			ResUtils.LoadTexture(ref_path, ref_filename, gameObject, OnCompleteLoad, OnCompleteLoad);
		}
	}
	
	private void OnCompleteLoad(ObjectLoader obj)
	{
		//check still waiting (can be unloaded early..)
		if(isLoading==false)
		{
			return;
		}
		
		if(obj.error!=null )
		{
			Debug.Log("Loader null for "+obj.url+", error : "+obj.error);
			if(loadDefault == false)
			{
				//retry with default texture
				loadDefault = true;
				isLoading = false;
				// Retries at once; if the plane is no longer visible, OnBecameInvisible clears
				// isLoading so the retry's result is ignored.
				OnBecameVisible();
				if(! this.renderer.isVisible)
				{
					OnBecameInvisible();
				}
			}
			else
			{
				isLoading = false;
				applyTex(false);
			}
			return;
		}
		else
		{
			// The previous texture, if owned, is destroyed before being replaced.
			if(currentTex!=null )
			{
				if( m_bOwnedTexture )
					Destroy(currentTex);
			}
			currentTex = obj.TextureNonReadable;
			m_bOwnedTexture = obj.IsOwnedAsset;
			
			if(currentTex == null)
			{
				Debug.Log("OnCompleteLoad Error texture == NULL ");
			}
			
			// Applied even when the new texture is null.
			applyTex(true);
			isLoading=false;
		}
	}
}
