using UnityEngine;
using Game.Main.Model.Obstacle;
using Game.Core;
using Game.Main.Model.Board.Piece;
using Game.Main.Model.Board.Area;
using Game.Main.Model.Special;

namespace Game.Utils
{
    /// <summary>
    /// 寻路工具
    /// </summary>
    public class FindPathUtil
    {
        /// <summary>
        /// Holds no state, and the constructor does nothing.
        /// </summary>
        public FindPathUtil()
        {
        }
    }
}
