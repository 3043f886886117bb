// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager, called by the head's Resource designer files (ClientApp.Droid/Resources).
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// On Android this rewrites the resource ids of the referenced libraries to the
        /// application's; here the application's ids are the only ones, so none is rewritten.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
