using System.Collections.Generic;
using System.Text.Json.Nodes;
using Game.Component.Item;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J14: the world kept between runs (focus loss saves it, a new run restores it), and the save's error paths.
    /// </summary>
    public class SaveTests
    {
        static readonly string[] Layers = { "Map/SceneLayer/Item", "Map/ForeLayer/Item", "Map/DistLayer/Item" };

        /// <summary>
        /// The scene's items by index, with the layer (0 scene, 1 fore, 2 dist) each sits in.
        /// </summary>
        static Dictionary<int, (BaseItem item, int layer)> Items()
        {
            Dictionary<int, (BaseItem, int)> items = new Dictionary<int, (BaseItem, int)>();
            for (int layer = 0; layer < Layers.Length; layer++)
                foreach (Transform t in World.Find(Layers[layer]).transform)
                {
                    BaseItem item = t.GetComponent<BaseItem>();
                    items.Add(item.itemIndex, (item, layer));
                }
            return items;
        }

        [Fact]
        public void FocusLossSavesTheWorldAndANewRunRestoresIt()
        {
            string dir = World.StartGame();
            // Holding an item when focus goes: the touch is released, the item no longer follows.
            string meat = "Map/SceneLayer/Item/meat.1003.6";
            Vector2 from = World.Point(meat);
            World.Press(from);
            World.Move(from + new Vector2(60, 60), 2);
            Assert.True(World.Point(meat).x > from.x + 30, "meat not held");
            Engine.SetFocus(false);
            World.Move(from + new Vector2(-200, 60), 3);
            Assert.True(World.Point(meat).x > from.x + 30, "meat still follows");
            World.Release();
            Engine.SetFocus(true);

            // Focus lost again after a pan: the camera x is saved with the map.
            World.Drag(new Vector2(900, 60), new Vector2(600, 60));
            World.Frames(120);
            Engine.SetFocus(false);
            Assert.Equal(Camera.main.transform.position.x, PlayerPrefs.GetFloat("cameraPosition"));
            Engine.SetFocus(true);

            // The next run gets a save with a cat facing left, a tinted seed and the moon.
            JsonArray saved = JsonNode.Parse(PlayerPrefs.GetString("map")).AsArray();
            foreach (JsonNode e in saved)
            {
                int id = (int)e["id"];
                if (id == 1001) e["scaleX"] = -1;
                if (id == 1004) { e["colorR"] = 200; e["colorG"] = 100; e["colorB"] = 50; }
                if (id == 1010) e["id"] = 1011;
            }
            PlayerPrefs.SetString("map", saved.ToJsonString());
            float cameraX = PlayerPrefs.GetFloat("cameraPosition");

            World.StartGame(dir);
            Dictionary<int, (BaseItem item, int layer)> items = Items();
            Assert.Equal(saved.Count, items.Count);
            foreach (JsonNode e in saved)
            {
                (BaseItem item, int layer) = items[(int)e["index"]];
                Assert.Equal((int)e["id"], item.data.id);
                Assert.Equal((int)e["layer"], layer);
                Assert.Equal((int)e["scaleX"] < 0, item.transform.localScale.x < 0);
                if (item is SpriteItem)
                    Assert.Equal(new Color32((byte)(int)e["colorR"], (byte)(int)e["colorG"], (byte)(int)e["colorB"], 255), item.GetColor());
                Assert.Equal((string)e["cIndexs"] ?? "", string.Join(",", item.createIndexs));
                Assert.Equal((string)e["clIndexs"] ?? "", string.Join(",", item.childIndexs));
                foreach (int child in item.childIndexs)
                    Assert.Same(item, items[child].item.parentItem);
                if (item.data.scriptType != 3) // the sun and moon follow the camera
                {
                    Assert.Equal(float.Parse((string)e["x"]), item.transform.localPosition.x, 3);
                    Assert.Equal(float.Parse((string)e["y"]), item.transform.localPosition.y, 3);
                }
            }
            Assert.Equal(cameraX, Camera.main.transform.position.x, 3);
            Assert.Equal(0.2f, World.Find("Light").GetComponent<Light>().intensity, 3);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ABrokenSaveFallsBackAndUnknownItemsAreDropped()
        {
            // Unreadable: the map's placeholders are used.
            string dir = World.Reset();
            PlayerPrefs.SetString("map", "{not json");
            World.StartGame(dir);
            Assert.NotNull(World.Find("Map/SceneLayer/Item/torch.1029.34"));

            // An id the config lacks is dropped; an unreadable link entry is skipped.
            dir = World.Reset();
            PlayerPrefs.SetString("map", "[{\"id\":9999,\"index\":1,\"x\":\"50\",\"y\":\"-3\",\"scaleX\":1,\"layer\":0,\"colorR\":255,\"colorG\":255,\"colorB\":255},"
                + "{\"id\":1036,\"index\":2,\"x\":\"58\",\"y\":\"-3\",\"scaleX\":1,\"cIndexs\":\"3,x\",\"clIndexs\":\"x,3\",\"layer\":0,\"colorR\":255,\"colorG\":255,\"colorB\":255},"
                + "{\"id\":1037,\"index\":3,\"x\":\"58\",\"y\":\"-3\",\"scaleX\":1,\"layer\":0,\"colorR\":255,\"colorG\":255,\"colorB\":255}]");
            World.StartGame(dir);
            Dictionary<int, (BaseItem item, int layer)> items = Items();
            Assert.Equal(new SortedSet<int> { 2, 3 }, new SortedSet<int>(items.Keys));
            Assert.Equal(new List<int> { 3 }, items[2].item.createIndexs);
            Assert.Same(items[2].item, items[3].item.parentItem);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
