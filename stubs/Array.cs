// Stand-in for UnityScript's Array (UnityScript.Lang), part of Unity, not Unity itself: a list of objects.
using System.Collections.Generic;

namespace UnityScript.Lang
{
    public class Array : List<object>
    {
        public Array(params object[] items) : base(items)
        {
        }

        public int length => Count;
    }
}
