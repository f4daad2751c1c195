using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class PuzzleTests
    {
        const string VIEW = "Canvas/UILayer/PuzzleView/";

        [Fact]
        public void Debug()
        {
            World.StartGame();
            World.Click("Wheel/BtnBook/CloseSmall");
            World.Click("Wheel/Items/7/1001");
            World.Frames(90);
            string p = VIEW + "Book/PuzzleArea/1(Clone)/";
            for (int i = 0; i < 4; i++)
                PlacePiece(p + "Puzzles/Piece" + i, p + "Demo/Piece" + i);
            World.Frames(150);
            World.Click(VIEW + "BtnClose");
            for (int f = 0; f < 300; f++)
            {
                World.Frames(1);
                string s = "";
                foreach (AudioSource a in GameObject.Find("AudioManager").GetComponents<AudioSource>())
                    if (a.isPlaying) s += a.clip.name + " ";
                Console.WriteLine(f + " mask " + World.Active("Canvas/UILayer/GameView/Mask") + " finger " + World.Find("Wheel/Finger").transform.position + " " + s);
            }
            Console.WriteLine("exc " + string.Join("\n", Engine.Exceptions));
        }

        /// <summary>
        /// Drags a piece onto its place: a first step past the drag threshold, then to the place, then one
        /// more step so the Drag event sees it there.
        /// </summary>
        static void PlacePiece(string piece, string target)
        {
            Vector2 from = World.Point(piece), to = World.Point(target), step = new Vector2(12, 0);
            World.Press(from);
            World.Move(from + step);
            World.Move(to + step);
            World.Move(to + step + Vector2.right);
            World.Release();
        }
    }
}
