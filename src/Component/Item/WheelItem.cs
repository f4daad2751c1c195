/*
 * A draggable wheel piece that builds its own item data in Awake instead of receiving it, then
 * zooms in on press and back out on release while BaseItem handles dragging.
 */
using UnityEngine;
using Game.Main.Model.Scene;
using Game.Main.View.Scene;
using Game.Core;
using Game.Const;

namespace Game.Component.Item
{
	public class WheelItem : BaseItem
	{
    public bool isExist;
    public int wheelIndex;
    public GameObject lockObj;

    private void Awake()
    {
      // The data is built in Awake, so Init has run before any input arrives: scale 1, clickScale
      // 0.08 and dragging enabled.
      ItemArchiveData wheelArchiveData = new ItemArchiveData();
      wheelArchiveData.data = new ItemData();
      wheelArchiveData.data.scale = 1f;
      wheelArchiveData.data.clickScale = 0.08f;
      wheelArchiveData.data.canDrag = true;

      Init(wheelArchiveData);
    }

    public override void MouseDown(Vector2 mousePos)
    {
      ZoomIn();
    }

    public override void MouseDrag(Vector2 mousePos)
    {
			base.MouseDrag(mousePos);
    }

    public override bool MouseUp()
    {
      ZoomOut();

      return false;
    }
	}
}
