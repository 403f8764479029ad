// Stand-in for the Facebook Unity SDK (Facebook.FacebookDelegate): the callback of Login, API and AppRequest.
namespace Facebook {
	public delegate void FacebookDelegate(FBResult result);
}
