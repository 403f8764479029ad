// Stand-in for the Facebook Unity SDK (Facebook.InitDelegate): called once FB.Init is done.
namespace Facebook {
	public delegate void InitDelegate();
}
