// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager: on a phone it renumbers library resource ids to the
// application's; here no application resource table exists, so the ids in Resource.Designer stay as generated.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
