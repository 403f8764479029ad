// Stand-in for the Facebook Unity SDK (Facebook.FBComponentFactory): finds or adds the SDK's components on
// the SDK's own GameObject.
using UnityEngine;

namespace Facebook {
	public class FBComponentFactory {
		public const string gameObjectName = "UnityFacebookSDKPlugin";

		private static GameObject facebookGameObject;

		private static GameObject FacebookGameObject {
			get {
				if (facebookGameObject == null) {
					facebookGameObject = new GameObject(gameObjectName);
				}
				return facebookGameObject;
			}
		}

		public static T GetComponent<T>(IfNotExist ifNotExist = IfNotExist.AddNew) where T : MonoBehaviour {
			GameObject go = FacebookGameObject;
			T component = go.GetComponent<T>();
			if (component == null && ifNotExist == IfNotExist.AddNew) {
				component = go.AddComponent<T>();
			}
			return component;
		}
	}
}
