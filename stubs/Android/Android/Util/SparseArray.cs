// Stand-in for Mono.Android's Android.Util.SparseArray: int keys kept in ascending order, each with a Java object.
using System.Collections.Generic;

namespace Android.Util
{
    public class SparseArray : Java.Lang.Object
    {
        private readonly SortedList<int, Java.Lang.Object> items = new SortedList<int, Java.Lang.Object>();

        internal void Put(int key, Java.Lang.Object value) => items[key] = value;

        public int KeyAt(int index) => items.Keys[index];

        public Java.Lang.Object ValueAt(int index) => items.Values[index];
    }
}
