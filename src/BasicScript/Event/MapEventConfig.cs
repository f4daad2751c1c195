using System;
using UnityEngine;

namespace BasicScript.Event
{
    /// <summary>
    /// Prefab settings shared by every map event; it sits beside the event on the same object.
    /// Id lists are written as comma separated text, e.g. "3,7".
    /// </summary>
    public class MapEventConfig : MonoBehaviour
    {
        public bool isPassiveEvent;
        public string stopEvtsWhenActive = string.Empty;
        public string activeEvtsWhenEnd = string.Empty;

        /// <summary>
        /// Parses a comma separated id list; an empty list gives an empty array, never null.
        /// </summary>
        public int[] SplitIds(string ids)
        {
            if (string.IsNullOrEmpty(ids))
            {
                return new int[0];
            }
            string[] arr = ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            int[] result = new int[arr.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                result[i] = int.Parse(arr[i].Trim());
            }
            return result;
        }
    }
}
