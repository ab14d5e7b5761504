// Stand-in for Mono.Android's Android.App.Result: the result code an activity started for a result hands back.
namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
    }
}
