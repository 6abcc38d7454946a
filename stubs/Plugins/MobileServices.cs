// Stand-in for Microsoft.WindowsAzure.MobileServices (Azure Mobile Services client): only
// CurrentPlatform.Init, which the app calls at start. No service is contacted.
namespace Microsoft.WindowsAzure.MobileServices
{
	public static class CurrentPlatform
	{
		/// <summary>Prepares the platform side of the client; nothing to do here.</summary>
		public static void Init()
		{
		}
	}
}
