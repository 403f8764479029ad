/*
 * Gives the base loader its IOSFacebook component, asking the factory to add one when it is
 * missing.
 */
namespace Facebook
{
	using UnityEngine;

	public class IOSFacebookLoader : global::FB.CompiledFacebookLoader
	{
		public IOSFacebookLoader() : base()
		{
		}
		
		protected override IFacebook fb 
		{
			get
			{
				return FBComponentFactory.GetComponent<IOSFacebook>(IfNotExist.AddNew);
			}
		}
	}
}
