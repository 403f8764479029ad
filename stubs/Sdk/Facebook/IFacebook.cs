// Stand-in for the Facebook Unity SDK (Facebook.IFacebook): the platform implementation a loader hands to FB.
// src/Facebook/IOSFacebookLoader.cs only names it; no member of it is called.
namespace Facebook {
	public interface IFacebook {
	}
}
