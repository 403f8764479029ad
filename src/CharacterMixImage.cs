/*
 * Joins two character snapshots side by side into one texture. SetParameters spawns a snapshot
 * object for each model; Update then polls each frame until both are Complete and calls
 * FinishTheJob once to copy their pixels into MixedTexture.
 */
using UnityEngine;

public class CharacterMixImage : MonoBehaviour {
	private CharacterSnapShot m_firstSnapshot;
	private CharacterSnapShot m_secondSnapshot;
	/// <summary>
	/// Starts true so Update skips the snapshot checks until SetParameters has assigned both
	/// snapshots.
	/// </summary>
	private bool m_complete = true;
	
	/// <summary>
	/// The combined image of both snapshots, set once both are complete.
	/// </summary>
	public Texture2D MixedTexture { get; private set; }
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!m_complete && m_firstSnapshot.Complete && m_secondSnapshot.Complete)
		{
			// Set before merging so the merge runs only once per SetParameters call.
			m_complete = true;
			FinishTheJob();
		}
	}
	
	public void SetParameters(PlayerModel firstModel, PlayerModel secondModel, bool headShot = true)
	{
		GameObject firstSnapShotGO = new GameObject();
		m_firstSnapshot = firstSnapShotGO.AddComponent<CharacterSnapShot>();
		GameObject secondSnapShotGO = new GameObject();
		m_secondSnapshot = secondSnapShotGO.AddComponent<CharacterSnapShot>();
		
		m_firstSnapshot.SetParameters(firstModel, 256, 512, 0.0f, headShot, false);
		m_secondSnapshot.SetParameters(secondModel, 256, 512, 0.0f, headShot, false);
		m_complete = false;
	}
	
	private void FinishTheJob()
	{
		Texture2D totalTexture = new Texture2D(m_firstSnapshot.Snapshot.width * 2, m_firstSnapshot.Snapshot.height, TextureFormat.ARGB32, true, false);
		Color[] firstPixels = m_firstSnapshot.Snapshot.GetPixels();
		Color[] secondPixels = m_secondSnapshot.Snapshot.GetPixels();
		
		totalTexture.SetPixels(0, 0, m_firstSnapshot.Snapshot.width, m_firstSnapshot.Snapshot.height, firstPixels);
		// The second image starts where the first ends: two 256-wide snapshots make a 512-wide
		// texture with the second at x = 256.
		totalTexture.SetPixels(m_firstSnapshot.Snapshot.width, 0, m_secondSnapshot.Snapshot.width, m_secondSnapshot.Snapshot.height, secondPixels);
		totalTexture.Apply();
		MixedTexture = totalTexture;
	}
}
