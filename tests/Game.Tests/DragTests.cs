using System.Linq;
using Game.Component.Item;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DragTests
    {
        [Fact]
        public void DraggedItemFollowsGrowsTiltsScrollsAndFalls()
        {
            Items.Start();
            // Meat: follows with its grab offset and grows; released in the air it falls, bounces
            // and lands on the ground; the archive gets the landing place.
            BaseItem meat = Scene().GetItemById(1003).First(m => m.transform.position.y > 0);
            Vector2 a = Items.At(meat);
            World.Press(a);
            World.Move(a + new Vector2(60, 40), 12);
            Vector2 w = Camera.main.ScreenToWorldPoint(a + new Vector2(60, 40));
            Assert.Equal(w.x, meat.transform.position.x, 2);
            Assert.Equal(w.y - 0.2f, meat.transform.position.y, 2);
            Assert.True(meat.transform.localScale.x > 1f);
            World.Release();
            bool rose = false;
            float last = meat.transform.position.y;
            for (int i = 0; i < 120; i++)
            {
                World.Frames(1);
                if (meat.transform.position.y > last) rose = true;
                last = meat.transform.position.y;
            }
            Assert.True(rose, "no bounce");
            Assert.Equal(-3f, meat.transform.position.y, 2);
            Assert.Equal(1f, meat.transform.localScale.x, 2);
            Assert.Equal(-3f, meat.archiveData.y, 2);

            // Torch: tilts while dragged; released away, it glides back to its stand.
            BaseItem torch = Items.Of(1029);
            Vector3 home = torch.transform.position;
            World.Press(Items.At(torch, 0.5f));
            World.Move(Items.At(torch, 0.5f) + new Vector2(-120, 60), 20);
            Assert.NotEqual(0f, torch.transform.eulerAngles.z);
            World.Move(World.Point(home + new Vector3(0.2f, 0.8f, 0)), 10);
            World.Release();
            World.Frames(120);
            Assert.Equal(home.x, torch.transform.position.x, 2);
            Assert.Equal(home.y, torch.transform.position.y, 2);

            // Cat: touching the tree plays its drag event's "blink"; at the screen's right edge
            // the camera scrolls at a constant speed and the walk speeds up.
            BaseItem cat = Items.Of(1001);
            SkeletonAnimation anim = cat.GetComponentInChildren<SkeletonAnimation>();
            World.Press(Items.At(cat, 0.5f));
            World.Move(Items.At(Items.Of(1024), 0.5f), 5);
            Assert.Equal("blink", anim.AnimationName);
            float x0 = Camera.main.transform.position.x;
            World.Move(new Vector2(1270, 300), 10);
            float x1 = Camera.main.transform.position.x;
            World.Frames(10);
            Assert.True(x1 > x0);
            Assert.Equal(x1 - x0, Camera.main.transform.position.x - x1, 2);
            Assert.True(anim.timeScale > 1f);
            World.Move(new Vector2(640, 300), 2);
            World.Release();
            World.Frames(120);
            Assert.Equal(-3f, cat.transform.position.y, 2);
            Assert.Empty(Engine.Exceptions);
        }

        internal static Game.Main.View.Scene.Scene Scene()
        {
            return Game.Main.View.Scene.Scene.Instance;
        }

        [Fact]
        public void ReleaseTakesTheFirstRuleThatApplies()
        {
            Items.Start();
            // Compose: seed on pot becomes the plant.
            Items.DragTo(Items.Of(1004), Items.Of(1005).transform.position + new Vector3(0, 0.3f, 0));
            Assert.Equal(1, Items.Count(1041));
            Assert.Equal(0, Items.Count(1004) + Items.Count(1005));
            // Destroy: the pond takes any type.
            Items.DragTo(Items.Of(1007), Items.Of(1040).transform.position + new Vector3(0, 0.2f, 0));
            Assert.Equal(0, Items.Count(1007));
            // Place by id: the shelf takes the mushroom.
            BaseItem shelf = Items.Of(1039), mush = Items.Of(1027);
            Items.DragTo(mush, shelf.transform.position + new Vector3(0, 1.8f, 0));
            Assert.Same(shelf, mush.parentItem);
            // Place by type: the bonfire platform takes meat (type 20).
            BaseItem fire = Items.Of(1026);
            BaseItem meat = Scene().GetItemById(1003).First(m => m.transform.position.y > 0);
            Items.DragTo(meat, fire.transform.position + new Vector3(0, 1.2f, 0));
            Assert.Same(fire, meat.parentItem);
            Assert.Equal(-2.45f, meat.transform.position.y, 2);
            // Eat: the other meat dropped on the cat's eat area is eaten.
            BaseItem cat = Items.Of(1001);
            Items.DragTo(Scene().GetItemById(1003).First(m => m != meat), cat.transform.Find("Model/EatArea").position + new Vector3(0, 0.1f, 0));
            Assert.Equal(1, Items.Count(1003));
            // Glide back: a bone (created child of a skeleton) returns to it.
            BaseItem bone = Items.Of(1037);
            Vector3 home = bone.transform.position;
            Items.DragTo(bone, home + new Vector3(-0.2f, 0.1f, 0));
            Assert.Equal(home.x, bone.transform.position.x, 2);
            Assert.Equal(home.y, bone.transform.position.y, 2);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
