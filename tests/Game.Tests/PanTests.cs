using Game.Manager;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class PanTests
    {
        private readonly ITestOutputHelper o;
        public PanTests(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Debug()
        {
            World.StartGame();
            Vector2 p = World.Point(new Vector3(56.5f, -1f, 0));
            o.WriteLine("p " + p + " ui " + Game.Core.Singleton<UIManager>.Instance.IsPointerOverUI(p));
            foreach (var r in Game.Core.Singleton<UIManager>.Instance.GetRaycastObjects(p)) o.WriteLine("ui hit " + r.gameObject.name);
            World.Press(p);
            World.Move(p + new Vector2(-100, 0), 10);
            o.WriteLine("cam " + Camera.main.transform.position.x);
            World.Release();
            foreach (var e in Engine.Exceptions) o.WriteLine(e.ToString());
        }
    }
}
