using UnityEngine;
using MelviFen.Unity;

/// <summary>
/// Classe décrivant un avatar
/// </summary>
public class AvatarDesc
{
	/// <summary>
	/// Default portrait size, used whenever a caller passes no size.
	/// </summary>
	public const float SNAPSHOT_SIZE_DEFAULT	= 35f;
	/// <summary>
	/// Marker value: the first friend snapshot replaces it with a size measured from the target
	/// clip, so a shared description keeps that size afterwards.
	/// </summary>
	public const float SNAPSHOT_SIZE_AUTO		= -1f;
	
	/// <summary>
	/// playerModel à utiliser pour les avatars amis
	/// </summary>
	public PlayerModel playerModel;	// null pour les pnj
	/// <summary>
	/// Url de l'avatar pnj
	/// </summary>
	public string pnjImage;
	
	/// <summary>
	/// Taille des avatars dans l'entité célébration
	/// </summary>
	public float snapshotSize = SNAPSHOT_SIZE_DEFAULT;
	/// <summary>
	/// Traiter l'affichage des texte associés aux avatars
	/// </summary>
		public bool isSetText = true;
		
	/// <summary>
	/// Constructeur pour les avatars amis 
	/// </summary>
	/// <param name='_playerModel'>
	/// PlayerModel à utiliser
	/// </param>
	/// <param name='_SnapshotSize'>
	/// Taille des avatars dans l'entité célébration
	/// </param>
	/// <param name='_isSetText'>
	/// Traiter l'affichage des texte associés aux avatars
	/// </param>
	public AvatarDesc(PlayerModel _playerModel, float _SnapshotSize = SNAPSHOT_SIZE_DEFAULT, bool _isSetText = true)
	{
		// A friend description leaves pnjImage null, so createAvatar takes the friend path.
		playerModel		= _playerModel;
		snapshotSize	= _SnapshotSize;
		isSetText		= _isSetText;
	}
	
	/// <summary>
	/// Constructeur pour les avatars pnj
	/// </summary>
	/// <param name='_pnjImage'>
	/// Url de l'avatar pnj
	/// </param>
	/// <param name='_isSetText'>
	/// Traiter l'affichage des texte associés à l'avatar
	/// </param>
	public AvatarDesc(string _pnjImage, bool _isSetText = true)
	{
		// A character description leaves playerModel null, which selects the picture path;
		// snapshotSize keeps its default.
		pnjImage	= _pnjImage;
		isSetText	= _isSetText;
	}
}
