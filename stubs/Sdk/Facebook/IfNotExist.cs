// Stand-in for the Facebook Unity SDK (Facebook.IfNotExist): what FBComponentFactory.GetComponent does when
// the component is missing.
namespace Facebook {
	public enum IfNotExist {
		AddNew
	}
}
