/*
 * Holds no state and declares only an empty parameterless constructor.
 */
using UnityEngine;
using Game.Core;

namespace Game.Utils
{
    /// <summary>
    /// 寻路工具
    /// </summary>
    public class FindPathUtil
    {
        public FindPathUtil()
        {
        }
    }
}
