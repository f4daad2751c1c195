using System.Linq;
using Game.Component.Item;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ItemTests
    {
        [Fact]
        public void MapItemsRunTheirBehaviours()
        {
            Items.Start();
            // Torch: lit at the lit bonfire, it sets the tree alight; tapping the flame puts it out.
            BaseItem torch = Items.Of(1029), fire = Items.Of(1026), tree = Items.Of(1024);
            Vector3 home = torch.transform.position;
            World.Press(Items.At(torch, 0.5f));
            World.Move(World.Point(new Vector3(61.4f, -2.5f, 0)), 10);
            Assert.True(TapTests.Lit(torch));
            World.Move(Items.At(tree, 1f), 10);
            Assert.Contains(tree.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("efc_fire_1"));
            World.Move(World.Point(home + new Vector3(0.2f, 0.8f, 0)), 10);
            World.Release();
            World.Frames(120);
            Assert.False(TapTests.Lit(torch));

            // Ice: three taps crack it, the fourth breaks it into a fish.
            BaseItem ice = Items.Of(1038);
            for (int i = 0; i < 4; i++)
                Items.Tap(Items.At(ice));
            Assert.Equal(1, Items.Count(1002));

            // Rock: cracks, then breaks and fades; the pair goes, and the bones drop.
            BaseItem rock = Items.Of(1035);
            for (int i = 0; i < 4; i++)
                Items.Tap(Items.At(rock));
            Assert.Equal("mountain_crack_3", rock.transform.Find("Model/Crack").GetComponent<SpriteRenderer>().sprite.name);
            World.Frames(120);
            Assert.Equal(0, Items.Count(1035));
            Assert.All(Scene().GetItemById(1037), b => Assert.Null(b.parentItem));

            // Bird nest: a tap shows the bird and plays its song.
            Items.Tap(Items.At(Items.Of(1034)));
            Assert.True(World.Active("Map/SceneLayer/Item/" + Items.Of(1034).name + "/Model/Bird"));
            Assert.Contains(World.Find("AudioManager").GetComponents<AudioSource>(), a => a.clip != null && a.clip.name == "sound_bird" && a.isPlaying);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnimalGrowsAfterItsMealsAndStarvedAnimalBursts()
        {
            Items.Start();
            BaseItem cat = Items.Of(1001);
            Vector3 mouth = cat.transform.Find("Model/EatArea").position + new Vector3(0, 0.1f, 0);
            Items.DragTo(Items.Of(1003), mouth, 10);
            Assert.Equal(1, Items.Count(1001));
            Items.DragTo(Items.Of(1003), mouth, 240);
            Assert.Equal(0, Items.Count(1003));
            Assert.Equal(0, Items.Count(1001));
            Assert.Equal(1, Items.Count(1021));

            // The big cat (fatNum -1) starves after 60 s and bursts back into a small cat.
            Assert.Equal(1, Items.Count(1022));
            World.Frames(60 * 60);
            Assert.Equal(0, Items.Count(1022));
            Assert.Equal(1, Items.Count(1001));
            Assert.Empty(Engine.Exceptions);
        }

        static Game.Main.View.Scene.Scene Scene()
        {
            return Game.Main.View.Scene.Scene.Instance;
        }
    }
}
