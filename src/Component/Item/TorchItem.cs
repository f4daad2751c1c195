/*
 * A draggable torch that is lit from one kind of bonfire, sets trees alight while lit, and is put
 * out by clicking its flame. During a drag, OnTriggerEnter2D burns a touched tree if the flame is
 * showing, or lights the flame if the touched item is a BONFIRE_2 that parentItem names as its
 * related parent. When the drag's return animation finishes, a lit torch fires an item event on a
 * related BONFIRE_1, and the flame is then hidden. MouseDown raycasts for the flame's transform,
 * and a hit on a lit flame puts it out with a sound and a pooled smoke puff and blocks dragging
 * for that press.
 */
using UnityEngine;
using Game.Core;
using Game.Main.View;
using Game.Main.View.Scene;
using Game.Main.Model.Scene;
using Game.Manager;
using Game.Const;

namespace Game.Component.Item
{
  public class TorchItem : SpriteItem
  {
    private Transform efcTrans;
    private Transform efc;
    /// <summary>
    /// isClickEfc is set in MouseDown when the press put the flame out, and MouseDrag reads it to
    /// skip dragging for the rest of that press.
    /// </summary>
    private bool isClickEfc;

    public override void Init(ItemArchiveData archiveData)
    {
      base.Init(archiveData);

      efcTrans = model.Find("FireEfc");
    }

    protected override void OnTriggerEnter2D(Collider2D collision)
    {
      base.OnTriggerEnter2D(collision);

      // Contacts only count while the torch is being dragged.
      if (isDrag)
      {
        // The flame counts as lit only when efc exists and is active.
        if (efc != null && efc.gameObject.activeSelf)
        {
          // The cast to TreeItem relies on scriptType being TREE.
          if (tempCollData != null && tempCollData.item.data.scriptType == ItemScriptTypeConst.TREE)
          {
            ((TreeItem)tempCollData.item).StartBurn();
          }
        }
        else if (parentItem != null && tempCollData != null && parentItem.relaParentItemIndex == tempCollData.item.itemIndex
            && tempCollData.item.data.type == ItemTypeConst.BONFIRE_2)
        {
          ShowFireEfc();
        }
      }
    }

    protected override void OnDragAngleBackAnimComplete()
    {
      base.OnDragAngleBackAnimComplete();

      if (parentItem != null && efc != null)
      {
        // The bonfire is found through parentItem's relaParentItemIndex.
        BaseItem relaItem = Singleton<Scene>.Instance.GetItem(parentItem.relaParentItemIndex);
        if (relaItem != null && relaItem.data.scriptType == ItemScriptTypeConst.BONFIRE
            && relaItem.data.type == ItemTypeConst.BONFIRE_1 && efc.gameObject.activeSelf)
        {
          // The event carries the object array { relaItem, 0 }.
          GlobalEventSystem.Fire(new BaseEvent("game.trigger_item_evt", new object[] { relaItem, 0 }));
        }

        // The flame is hidden whenever parentItem and efc exist, whether or not the event above
        // fired.
        HideFireEfc();
      }
    }

    public override void MouseDown(Vector2 mousePos)
    {
      isClickEfc = false;
      // With a zero direction, RaycastAll returns the colliders under the point itself.
      RaycastHit2D[] hits = Physics2D.RaycastAll(mousePos, Vector2.zero, 25f);
      foreach (RaycastHit2D hit in hits)
      {
        Collider2D coll2D = hit.collider;
        // The first hit on the flame's transform decides the press: a lit flame is put out,
        // otherwise the loop ends and a normal press follows.
        if (coll2D.transform == efcTrans)
        {
          if (efc != null && efc.gameObject.activeSelf)
          {
            // 灭火
            isClickEfc = true;
            HideFireEfc();

            Singleton<AudioManager>.Instance.PlaySound("sound_fire_out", 0);

            Transform smoke = Singleton<GamePoolManager>.Instance.Spawn(PathConst.EFFECT + "efc_smoke_1");
            smoke.SetParent(efcTrans);
            smoke.localPosition = Vector3.zero;
            smoke.localScale = Vector3.one;
            // The pooled smoke puff is despawned after 2 seconds.
            Singleton<GamePoolManager>.Instance.Despawn(smoke, 2f);

            // Returning here skips base.MouseDown for this press.
            return;
          }
          else
          {
            break;
          }
        }
      }

      base.MouseDown(mousePos);
    }

    public override void MouseDrag(Vector2 mousePos)
    {
      if (!isClickEfc)
        base.MouseDrag(mousePos);
    }

    public void HideFireEfc()
    {
      // The event is fired even when efc has never been spawned.
      GlobalEventSystem.Fire(new BaseEvent("game.fire_item", new object[] { false, transform }));

      if (efc != null)
        efc.gameObject.SetActive(false);
    }

    // 显示加火动画
    private void ShowFireEfc()
    {
      GlobalEventSystem.Fire(new BaseEvent("game.fire_item", new object[] { true, transform }));

      // The flame is spawned from the pool once and afterwards only toggled active.
      if (efc == null)
      {
        efc = Singleton<GamePoolManager>.Instance.Spawn(PathConst.EFFECT + "efc_fire_3");
        efc.SetParent(efcTrans);
        efc.localPosition = Vector3.zero;
        efc.localScale = Vector3.one;
      }
      else
      {
        efc.gameObject.SetActive(true);
      }
    }
  }
}
