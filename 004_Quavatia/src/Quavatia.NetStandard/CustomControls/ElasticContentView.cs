/*
 * A content view that adds nothing to ElasticViewBase beyond an empty constructor.
 */
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    public class ElasticContentView : ElasticViewBase
    {
        public ElasticContentView()
        {
        }
    }
}
