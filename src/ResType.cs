/// <summary>
/// Kind of resource a ResParam describes; it picks the loader in ObjectFactory.GetResLoader and the
/// type the ObjectLoader delivers.
/// </summary>
public enum ResType
{
	GameObject,
	SceneElement,
	TexturePng,
	PreviewPng,
	Sound
}
