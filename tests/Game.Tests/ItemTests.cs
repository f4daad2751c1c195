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
            // Bonfire: a tap puts it out in place (one model for both ids), hiding the flame and stopping the fire sound.
            BaseItem torch = Items.Of(1029), fire = Items.Of(1026), tree = Items.Of(1024);
            Items.Tap(Items.At(fire));
            Assert.Same(fire, Items.Of(1025));
            Assert.False(TapTests.Lit(fire));
            Assert.Null(Sound("sound_fire", true));
            Items.Tap(Items.At(fire));

            // Torch: lit at the lit bonfire, it sets the tree alight. The bonfire tapped out while the released
            // torch turns upright on its stand is relit by it; the torch goes out.
            Vector3 home = torch.transform.position;
            World.Press(Items.At(torch, 0.5f));
            World.Move(World.Point(new Vector3(61.4f, -2.5f, 0)), 10);
            Assert.True(TapTests.Lit(torch));
            World.Move(Items.At(tree, 1f), 10);
            Assert.Contains(tree.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("efc_fire_1"));
            World.Move(World.Point(home + new Vector3(0.2f, 0.8f, 0)), 10);
            World.Release();
            Items.Tap(Items.At(fire), 0);
            Assert.False(TapTests.Lit(fire));
            World.Frames(120);
            Assert.False(TapTests.Lit(torch));
            Assert.Same(fire, Items.Of(1026));
            Assert.True(TapTests.Lit(fire));

            // Ice: a crack fades back to the whole block; three taps crack it, the fourth breaks it into a fish.
            BaseItem ice = Items.Of(1038);
            SpriteRenderer block = ice.transform.Find("Block").GetComponent<SpriteRenderer>();
            Items.Tap(Items.At(ice), 6 * 60);
            // The crack has faded and reset; the block picture stays.
            Assert.Null(((SpriteItem)ice).sprite.sprite);
            Assert.Equal("ice", block.sprite.name);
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

            // A spine item given another skin goes back to its own (an empty skin name means "default").
            SpineItem bigTree = (SpineItem)Items.Of(1013);
            bigTree.SetSkin("autumn");
            bigTree.SetSkin(bigTree.data.skin);
            Assert.Equal("default", bigTree.anim.skeleton.Skin.Name);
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

            // The grown cat is a new item at its own scale: it can still be dragged, and it eats again.
            BaseItem middle = Items.Of(1021);
            Assert.Equal(1.25f, middle.transform.localScale.y);
            Vector3 to = middle.transform.position + new Vector3(-1.5f, 0, 0);
            Items.DragTo(middle, to, 120);
            Assert.Equal(to.x, middle.transform.position.x, 1);
            Items.DragTo(Scene().CreateItem(1003, to + new Vector3(3f, 0, 0)), middle.transform.Find("Model/EatArea").position + new Vector3(0, 0.1f, 0), 240);
            Assert.Equal(0, Items.Count(1003));
            Assert.Equal(1, ((AnimalItem)middle).eatNum);

            // The big cat (fatNum -1) starves after 60 s and bursts back into a small cat at scale 1.
            Assert.Equal(1, Items.Count(1022));
            World.Frames(60 * 60);
            Assert.Equal(0, Items.Count(1022));
            Assert.Equal(1, Items.Count(1001));
            Assert.Equal(1f, Items.Of(1001).transform.localScale.y);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BeeCloudStarsAndWoodRunOnTheirOwn()
        {
            Items.Start();
            // Hive: a tap lets out a swarm of 5 to 8 bees that buzzes while in view, flies about and
            // leaves after 10 to 14 s, taking its sound with it.
            Items.Tap(Items.At(Items.Of(1018)));
            BaseItem bee = Items.Of(1019);
            Assert.InRange(bee.transform.childCount, 6, 9);
            Assert.Equal(1f, Sound("sound_bee", true).volume);
            Vector3 b0 = bee.transform.position;
            // Wood: an eye closes and opens again within 10 s.
            Transform eye = Items.Of(1007).transform.Find("Model/Eye1");
            Assert.True(World.RunUntil(() => eye.localScale.y < 0.5f, 600));
            Assert.True(World.RunUntil(() => eye.localScale.y == 1f, 30));
            Assert.NotEqual(b0, bee.transform.position);
            Assert.True(World.RunUntil(() => Items.Count(1019) == 0, 900));
            Assert.Null(Sound("sound_bee", true));

            // Cloud from the hill: a tap rains under it with its sound; a second tap ends cloud and sound.
            // Its flight is random, and the seed keeps it in view; it sits at a depth of 1.
            Random.InitState(1);
            Game.Main.Model.Scene.SceneModel.Instance.GetItemData(1017).zDistance = 1f;
            Items.Tap(Items.At(Items.Of(1016)), 90);
            BaseItem cloud = Items.Of(1017);
            Assert.InRange(Items.At(cloud).y, 0f, 720f);
            Items.Tap(Items.At(cloud), 70);
            Assert.True(cloud.transform.Find("Model/efc_rain").gameObject.activeSelf);
            Assert.Equal(1f, Sound("sound_rain", true).volume);
            Items.Tap(Items.At(cloud), 60);
            Assert.Equal(0, Items.Count(1017));
            Assert.Null(Sound("sound_rain", true));

            // A cloud dropped below its lowest line bounces back up, keeping its depth.
            Items.Tap(Items.At(Items.Of(1016)), 90);
            cloud = Items.Of(1017);
            World.Press(Items.At(cloud));
            World.Move(World.Point(cloud.transform.position + new Vector3(0, -3f, 0)), 5);
            Vector3 low = cloud.transform.position;
            World.Release();
            World.Frames(60);
            Assert.True(cloud.transform.position.y > low.y);
            Assert.Equal(low.z, cloud.transform.position.z);

            // Stars: the moon brings out 18 big stars with 2 to 5 small ones each and fades them in; the
            // sun hides them again.
            Transform sky = Items.Of(1012).transform.Find("Model");
            BaseItem sun = Items.Of(1010);
            Assert.False(sky.gameObject.activeSelf);
            Items.Tap(World.Point(sun.transform.Find("Model/Sun").position), 1);
            Assert.True(sky.gameObject.activeSelf);
            Assert.InRange(sky.childCount, 2 + 18 * 3, 2 + 18 * 6);
            SpriteRenderer star = sky.GetChild(2).GetComponent<SpriteRenderer>();
            Assert.True(star.color.a < 0.1f);
            World.Frames(240);
            Assert.Equal(1f, star.color.a, 2);
            Items.Tap(World.Point(sun.transform.Find("Model/Moon").position), 240);
            Assert.False(sky.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TreeHoleBugAndTheFullSetOfBonesPutBack()
        {
            Items.Start();
            // Tree hole: a tap brings the hidden bug out with sound_bug; it grows, wiggles and hides again.
            Transform bug = Items.Of(1033).transform.Find("Model/Bug");
            Assert.False(bug.gameObject.activeSelf);
            Items.Tap(Items.At(Items.Of(1033)), 10);
            Assert.True(bug.gameObject.activeSelf && bug.localScale.x > 0.5f);
            Assert.NotNull(Sound("sound_bug", true));
            Assert.True(World.RunUntil(() => bug.localEulerAngles.z > 5f, 60));
            Assert.True(World.RunUntil(() => !bug.gameObject.activeSelf, 120));

            // Bones dropped by the broken rocks: one put back on its skeleton plays sound_bone_put_back; the
            // full set back plays sound_bone_put_back_all and shows efc_blink_4.
            BaseItem rock = Items.Of(1035);
            for (int i = 0; i < 4; i++)
                Items.Tap(Items.At(rock));
            World.Frames(120);
            var bones = Scene().GetItemById(1037);
            var skeletons = Scene().GetItemById(1036);
            Items.DragTo(bones[0], skeletons[0].transform.position + new Vector3(0, 0.3f, 0), 10);
            Assert.Same(skeletons[0], bones[0].parentItem);
            Assert.NotNull(Sound("sound_bone_put_back", true));
            Assert.Null(GameObject.Find("efc_blink_4"));
            Items.DragTo(bones[1], skeletons[1].transform.position + new Vector3(0, 0.3f, 0), 10);
            Assert.Same(skeletons[1], bones[1].parentItem);
            Assert.NotNull(Sound("sound_bone_put_back_all", true));
            Assert.Equal(new Vector3(116f, 5.7f, 0f), GameObject.Find("efc_blink_4").transform.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MeatRoastsTappedTorchGoesOutAndBurntTreeGrowsBack()
        {
            Items.Start();
            // Meat on the lit bonfire darkens every 0.4 s down to (180, 120, 100), with smoke.
            BaseItem meat = Scene().GetItemById(1003).First(m => m.transform.position.y > 0);
            Items.DragTo(meat, Items.Of(1026).transform.position + new Vector3(0, 1.2f, 0), 60);
            Assert.NotNull(GameObject.Find("efc_smoke_3"));
            World.Frames(420);
            Color32 c = ((SpriteItem)meat).sprite.color;
            Assert.Equal((180, 120, 100), (c.r, c.g, c.b));

            // A tap on the flame of the torch just put back puts it out (sound_fire_out, smoke), so it
            // no longer relights the bonfire tapped out after its release.
            BaseItem torch = Items.Of(1029), tree = Items.Of(1024);
            Vector3 home = torch.transform.position;
            World.Press(Items.At(torch, 0.5f));
            World.Move(World.Point(new Vector3(61.4f, -2.5f, 0)), 10);
            World.Move(Items.At(tree, 1f), 10);
            World.Move(World.Point(home + new Vector3(0.2f, 0.8f, 0)), 10);
            World.Release();
            Items.Tap(Items.At(Items.Of(1026)), 0);
            Transform flame = torch.transform.Find("Model/FireEfc");
            Items.Tap(World.Point(flame.position), 30);
            Assert.False(Active(flame, "efc_fire_3"));
            Assert.True(Active(flame, "efc_smoke_1"));
            Assert.NotNull(Sound("sound_fire_out", false));
            Assert.Equal(1, Items.Count(1025));

            // The burning tree shows sprites 2 to 7, 6 s each, then smokes with 7 and 8, and grows back to 1.
            SpriteRenderer sprite = ((SpriteItem)tree).sprite;
            foreach (string s in new[] { "2", "3", "4", "5", "6", "7" })
                Assert.True(World.RunUntil(() => sprite.sprite.name == s, 370), s);
            Assert.True(World.RunUntil(() => Active(tree.transform, "efc_smoke_2"), 370));
            Assert.False(Active(tree.transform, "efc_fire_1"));
            Assert.True(World.RunUntil(() => sprite.sprite.name == "8", 370));
            Assert.True(World.RunUntil(() => sprite.sprite.name == "1", 370));
            Assert.False(Active(tree.transform, "efc_smoke_2"));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>A sound source with that clip (playing, if asked), or null.</summary>
        static AudioSource Sound(string name, bool playing)
        {
            return World.Find("AudioManager").GetComponents<AudioSource>()
                .FirstOrDefault(a => a.clip != null && a.clip.name == name && (a.isPlaying || !playing));
        }

        static bool Active(Transform t, string child)
        {
            Transform c = t.Find(child);
            return c != null && c.gameObject.activeSelf;
        }

        static Game.Main.View.Scene.Scene Scene()
        {
            return Game.Main.View.Scene.Scene.Instance;
        }
    }
}
