// Stand-in for Unity (UnityEngine.Events): written for this project; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A callback with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>An event with one argument: listeners run in the order they were added.</summary>
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        /// <summary>Calls every listener registered when the call starts.</summary>
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> c in calls.ToArray()) c(arg0);
        }
    }
}
