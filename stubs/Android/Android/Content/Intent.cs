// Stand-in for Mono.Android's Android.Content.Intent: a request naming the action to start.
namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        private readonly string action;

        public Intent(string action)
        {
            this.action = action;
        }

        public override string ToString() => "Intent { act=" + action + " }";
    }
}
