using System.Collections.Generic;
using BasicScript.Event;
using Game.Component.Event;
using Game.Core;
using Game.Main.View.Scene;
using Game.Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J16: the map events of the shipped map (prefabs/map/map1, Map/Event), started by the scene and
    /// chained through game.active_evt / game.stop_evt.
    /// </summary>
    public class MapEventTests
    {
        private readonly List<int> ended = new List<int>();

        /// <summary>Starts the game and records the ids of the events that end.</summary>
        private Map Start()
        {
            World.StartGame();
            GlobalEventSystem.Bind("game.event_end", e => ended.Add((int)e.Parameters));
            return Scene.Instance.GetMap();
        }

        private static void Active(params int[] ids)
        {
            GlobalEventSystem.Fire(new BaseEvent("game.active_evt", ids));
        }

        [Fact]
        public void DraggingTheBallOntoTheGoalRunsTheChain()
        {
            Map map = Start();
            Assert.Equal(EventState.PLAYING, map.mapEvents[2].GetState());  // audio.1 started with the scene, then collision.2
            Transform ball = Scene.Instance.GetItem(3).transform;
            Transform goal = Scene.Instance.GetItem(2).transform;

            World.Drag(World.Point(ball.position + new Vector3(0, 0.2f, 0)), World.Point(goal.position + new Vector3(0.4f, 0.1f, 0)));

            Assert.True(World.RunUntil(() => Scene.Instance.GetItem(900) != null, 900), "fish not created");
            ended.Sort();
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18 }, ended.ToArray());
            Assert.Equal(62f, Camera.main.transform.position.x, 2);
            Assert.Null(Scene.Instance.GetItem(3));
            Assert.Equal(new Vector2(1.5f, 1.5f), (Vector2)goal.localScale);
            Assert.Equal(15f, goal.eulerAngles.z, 2);
            Assert.Equal(new Color32(255, 128, 128, 255), Scene.Instance.GetItem(17).GetColor());  // the lamp, a sprite item
            Assert.False(Singleton<UIManager>.Instance.blackMask.gameObject.activeSelf);
            Assert.All(map.mapEvents.Values, e => Assert.Equal(EventState.WAIT, e.GetState()));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void GroupWaitsForAllItsIdsAndStopHaltsAPlayingEvent()
        {
            Map map = Start();
            Active(3);
            Active(4);
            Assert.Equal(EventState.PLAYING, map.mapEvents[3].GetState());
            Assert.DoesNotContain(3, ended);
            Active(5);
            Assert.Contains(3, ended);
            // the chain went on to the camera pan (color.14 -> camera.8), which plays over frames
            Assert.Equal(EventState.PLAYING, map.mapEvents[8].GetState());
            World.Frames(10);
            float x = Camera.main.transform.position.x;
            Assert.True(x > 57.6f);
            GlobalEventSystem.Fire(new BaseEvent("game.stop_evt", new[] { 8 }));
            World.Frames(60);
            Assert.Equal(EventState.WAIT, map.mapEvents[8].GetState());
            Assert.Equal(x, Camera.main.transform.position.x);
            Assert.DoesNotContain(8, ended);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PanAndMoveThatStartAtTheirTargetEndAtOnce()
        {
            Map map = Start();
            // camera.8 on both axes, the camera already on its target; it chains to move.15, the
            // ball already on its target.
            EventClrCamera pan = (EventClrCamera)map.mapEvents[8];
            Vector3 cam = Camera.main.transform.position;
            pan.isMoveY = true;
            pan.target = cam;
            Scene.Instance.GetItem(3).transform.position = World.Find("Map/Event/move.15/Target").transform.position;
            Active(8);
            World.Frames(5);
            Assert.Contains(8, ended);
            Assert.Contains(15, ended);
            Assert.Equal(cam, Camera.main.transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BranchFollowsTheItemsAnimationOrExistence()
        {
            Start();
            Scene.Instance.GetItem(1).PlayAnimation("shake", true);
            Active(7);                       // branch.7, ITEM_ANIM: not idle -> 20
            Assert.Equal(new[] { 20, 7 }, ended.ToArray());
            ended.Clear();
            Scene.Instance.GetItem(1).PlayAnimation("idle", true);
            Active(7);                       // idle -> 9
            Assert.Contains(9, ended);
            Assert.DoesNotContain(20, ended);
            ended.Clear();
            Active(18);                      // branch.18, ITEM_EXIST: the ball is there -> 20
            Assert.Equal(new[] { 20, 18 }, ended.ToArray());
            ended.Clear();
            GlobalEventSystem.Fire(new BaseEvent("game.remove_item", 3));
            Active(18);                      // gone -> 17, which ends once its fish is created
            Assert.Equal(new[] { 17, 18 }, ended.ToArray());
            Assert.Equal(1002, Scene.Instance.GetItem(900).data.id);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
