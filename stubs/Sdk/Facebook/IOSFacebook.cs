// Stand-in for the Facebook Unity SDK (Facebook.IOSFacebook): the iOS native binding, a component. Here it
// binds to nothing; the sign-in itself is answered by FB (see FB.cs).
using UnityEngine;

namespace Facebook {
	public class IOSFacebook : MonoBehaviour, IFacebook {
	}
}
