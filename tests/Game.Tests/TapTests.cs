using System.Linq;
using Game.Component.Item;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TapTests
    {
        /// <summary>Whether the item's Model/FireEfc holds an active flame (not the smoke left when it goes out).</summary>
        internal static bool Lit(BaseItem item)
        {
            Transform efc = item.transform.Find("Model/FireEfc");
            for (int i = 0; i < efc.childCount; i++)
                if (efc.GetChild(i).gameObject.activeSelf && efc.GetChild(i).name.StartsWith("efc_fire")) return true;
            return false;
        }

        [Fact]
        public void TapPlaysSoundAndEffectAndChangesItems()
        {
            World.StartGame();
            Light light = World.Find("Light").GetComponent<Light>();
            BaseItem sun = Items.Of(1010);
            Items.Tap(World.Point(sun.transform.Find("Model/Sun").position), 240);
            Assert.Same(sun, Items.Of(1011));
            Assert.Equal(0.2f, light.intensity, 2);
            Assert.True(World.Find("Wheel/BtnBook/Close/Night").activeSelf);

            BaseItem lamp = Items.Of(1014);
            Items.Tap(Items.At(lamp));
            Assert.Same(lamp, Items.Of(1015));
            Assert.Equal("on", lamp.transform.Find("Model").GetComponent<SpriteRenderer>().sprite.name);
            Assert.NotNull(GameObject.Find("efc_click"));

            // A quick tap grows a draggable item for a moment; after the release it is back to its size.
            BaseItem seed = Items.Of(1004);
            Items.Tap(Items.At(seed), 30);
            Assert.Equal(seed.data.scale, seed.transform.localScale.y, 3);

            Items.Tap(Items.At(Items.Of(1026)));
            BaseItem outFire = Items.Of(1025);
            Assert.False(Lit(outFire));
            Items.Tap(Items.At(outFire));
            Assert.True(Lit(Items.Of(1026)));

            Items.Tap(Items.At(Items.Of(1006)));
            Assert.Equal(0, Items.Count(1006));
            Assert.Equal(2, Items.Count(1001));
            Assert.Contains(World.Find("AudioManager").GetComponents<AudioSource>(), a => a.clip != null && a.clip.name == "sound_eat");

            Items.Tap(Items.At(Items.Of(1030)));
            Assert.Equal(2, Items.Count(1032));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ClickEventsFollowTriggerProbabilityAndCreateLimit()
        {
            World.StartGame();
            // Create (trigger 1) runs on press; the created cloud flies up.
            BaseItem hill = Items.Of(1016);
            World.Press(Items.At(hill));
            Assert.Equal(1, Items.Count(1017));
            World.Release();
            World.Frames(60);
            Assert.True(Items.Of(1017).transform.position.y > hill.transform.position.y + 2, "cloud does not fly");
            for (int i = 0; i < 3; i++)
                Items.Tap(Items.At(hill));
            Assert.Equal(3, Items.Count(1017));

            // Change (trigger 0) waits for the release.
            BaseItem sun = Items.Of(1010);
            World.Press(World.Point(sun.transform.Find("Model/Sun").position));
            Assert.Equal(2, sun.data.type);
            World.Release();
            Assert.Equal(3, sun.data.type);

            // Lamp on -> off has a 50 % chance: some taps leave it on, some turn it off.
            BaseItem lamp = Items.Of(1014);
            int stayed = 0, changed = 0;
            for (int i = 0; i < 16; i++)
            {
                bool on = lamp.data.id == 1015;
                Items.Tap(Items.At(lamp));
                if (on && lamp.data.id == 1015) stayed++;
                else if (on) changed++;
                else Assert.Equal(1015, lamp.data.id);
            }
            Assert.True(stayed > 0 && changed > 0, stayed + " / " + changed);

            // Shake (trigger 1): the big tree tilts and the bird nest related to it follows.
            BaseItem tree = Items.Of(1013), nest = Items.Of(1034);
            Vector3 n0 = nest.transform.position;
            World.Press(Items.At(tree, 1f));
            World.Frames(3);
            Assert.NotEqual(0f, tree.transform.eulerAngles.z);
            Assert.NotEqual(n0, nest.transform.position);
            World.Release();
            Assert.Empty(Engine.Exceptions);
        }
    }
}
