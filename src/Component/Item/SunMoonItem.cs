/*
 * A clickable sun and moon pair that, on mouse up while idle, swings both bodies around the item
 * centre and broadcasts a scene light level every frame of the swing. Init puts the starting body
 * at +radius and the other at -radius, hidden. PlayAnim shows both, chooses target1 and the light
 * direction, and enters moving state 2. StateLateUpdate moves target1 from the top, through the
 * left, to the bottom while target2 mirrors it; at the end target1 is hidden and clicks are
 * accepted again. InitBorder and UpdatePositionX slide the whole item horizontally between
 * margins.
 */
using UnityEngine;
using Game.Main.Model.Scene;
using Game.Core;
using Game.Const;

namespace Game.Component.Item
{
  public class SunMoonItem : SpriteItem
  {
    // 状态：1静止，2移动
    private int curState;
    private float angle;
    // 左右两边角度
    private float upAngle = Mathf.PI / 2f;
    /// <summary>
    /// The sweep runs between these two angles in radians: π/2 is the top of the circle and 3π/2
    /// the bottom.
    /// </summary>
    private float downAngle = 3 * Mathf.PI / 2f;
    /// <summary>
    /// This default is replaced in Init by the sun's starting y.
    /// </summary>
    private float radius = 4.2f;
    private float doubleRadius;
    private Transform sun;
    private Transform moon;
    private Transform target1;
    private Transform target2;
    private int clickState;
    private Vector3 newPos = new Vector3();
    private bool isBrighten;

    private float startX = 3f;
    private float lengthX;

    public override void Init(ItemArchiveData archiveData)
    {
      base.Init(archiveData);

      sun = model.Find("Sun");
      moon = model.Find("Moon");

      // The sun's prefab height sets the circle radius for both bodies.
      radius = sun.localPosition.y;

      if (data.type == ItemTypeConst.MOON)
      {
        sun.localPosition = new Vector3(0, -radius, sun.localPosition.z);
        moon.localPosition = new Vector3(0, radius, moon.localPosition.z);
        sun.gameObject.SetActive(false);
      }
      else
      {
        sun.localPosition = new Vector3(0, radius, sun.localPosition.z);
        moon.localPosition = new Vector3(0, -radius, moon.localPosition.z);
        moon.gameObject.SetActive(false);
      }

      curState = 1;
      // doubleRadius normalises the light level in StateLateUpdate.
      doubleRadius = 2 * radius;
    }

    public void InitBorder(float x)
    {
      // lengthX is the travel span between margins of startX; for x = 20 it is 14, so percent 0
      // puts the item at 3 and percent 1 at 17.
      lengthX = x - 2 * startX;
    }

    public void UpdatePositionX(float percent)
    {
      transform.localPosition = new Vector3(startX + lengthX * percent, transform.localPosition.y, transform.localPosition.z);
    }

    public override void MouseDown(Vector2 mousePos)
    {

    }

    public override void MouseDrag(Vector2 mousePos)
    {

    }

    public override bool MouseUp()
    {
      // Clicks are ignored while the bodies are moving in state 2.
      if (curState == 1)
        PlayAnim();

      return false;
    }

    public override void StateLateUpdate()
    {
      base.StateLateUpdate();

      if (curState == 2)
      {
        // The angle advances 1 radian per second, so the π-radian sweep takes about 3.14 seconds.
        angle += 1f * Time.deltaTime;
        // An angle that overshoots is not used; target1 snaps to the bottom of the circle.
        if (angle >= downAngle)
        {
          newPos.x = 0;
          newPos.y = -radius;
          curState = 1;
          // The collider comes back on here after PlayAnim turned it off, so a new swing can
          // start.
          coll.enabled = true;

          if (data.type == ItemTypeConst.MOON)
            sun.gameObject.SetActive(false);
          else
            moon.gameObject.SetActive(false);
        }
        else
        {
          newPos.x = Mathf.Cos(angle) * radius;
          newPos.y = Mathf.Sin(angle) * radius;
        }

        // target1 keeps its own z; only x and y follow the circle.
        newPos.z = target1.localPosition.z;
        target1.localPosition = newPos;
        // target2 is the point reflection of target1 through the centre.
        target2.localPosition = new Vector3(-newPos.x, -newPos.y, newPos.z);

        // |y + radius| / doubleRadius is 1 with target1 at the top and 0 at the bottom.
        // Brightening therefore sends 0.2 at the start and 0.7 at the end, and darkening sends 0.7
        // down to 0.2.
        if (isBrighten)
        {
          GlobalEventSystem.Fire(new BaseEvent("game.change_light", 0.7f - Mathf.Abs(newPos.y + radius) / doubleRadius * 0.5f));
        }
        else
        {
          GlobalEventSystem.Fire(new BaseEvent("game.change_light", 0.2f + Mathf.Abs(newPos.y + radius) / doubleRadius * 0.5f));
        }
      }
    }

    // 准备触发第二阶段动作
    public void PlayAnim()
    {
      sun.gameObject.SetActive(true);
      moon.gameObject.SetActive(true);

      if (data.type == ItemTypeConst.SUN) 
      {
        target1 = moon;
        target2 = sun;
        isBrighten = true;
      }
      else 
      {
        target1 = sun;
        target2 = moon;
        isBrighten = false;
      }
      
      curState = 2;
      angle = upAngle;
      // The collider is off during the swing, so the item takes no clicks until it finishes.
      coll.enabled = false;
    }
  }
}
