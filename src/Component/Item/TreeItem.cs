/*
 * Burns a tree through timed stages. StartBurn attaches a pooled fire effect and sets burnState to
 * 1, and StateLateUpdate advances one stage after every 6 seconds, resizing the flame, switching
 * the tree sprite and re-centring it vertically. At stage 8 the fire goes back to the pool and
 * smoke appears; at stage 10 the smoke is removed, sprite "1" returns and the tree can burn again,
 * about 54 seconds after ignition. Burning needs an atlas of exactly 9 sprites. "game.fire_item"
 * events report true at ignition and false at stages 8 and 9.
 */
using Game.Const;
using Game.Core;
using Game.Main.Model.Scene;
using Game.Manager;
using UnityEngine;

namespace Game.Component.Item
{
  public class TreeItem : SpriteItem
  {
    /// <summary>
    /// burnState 0 means not burning; 1 to 9 are burn stages.
    /// </summary>
    private int burnState;
    private float burnTime;
    private Transform fireEfc;
    private Transform smokeEfc;

    /// <summary>
    /// originalY and originalH hold the model's y and the sprite height from Init, so ChangeSprite
    /// can keep the sprite's base in place.
    /// </summary>
    private float originalY;
    private float originalH;

    public override void Init(ItemArchiveData archiveData)
    {
      base.Init(archiveData);

      if (sprite != null && sprite.sprite != null)
      {
        originalY = model.localPosition.y;
        originalH = sprite.sprite.bounds.size.y;
      }
    }

    public void StartBurn()
    {
      // Calls on a burning tree are ignored.
      if (burnState == 0)
      {
        // 是否有燃烧效果
        if (atlas.data.sprites.Count == 9)
        {
          burnState = 1;
        }
        else
        {
          burnState = 0;

          Trace.LogWarning("该物件图集数量不正确，无法燃烧");
          return ;
        }

        // A fire effect still attached is reused instead of spawning another.
        if (fireEfc == null)
          fireEfc = Singleton<GamePoolManager>.Instance.Spawn(PathConst.EFFECT + "efc_fire_1");

        if (fireEfc != null)
        {
          fireEfc.SetParent(transform);
          fireEfc.localScale = Vector3.one;
          // The effect sits at the tree's centre with a tiny negative z offset.
          fireEfc.localPosition = new Vector3(0, 0, -0.0001f);
          SetFireEfcParm(0.5f, 0.6f);
        }
        else
        {
          Trace.LogError("燃烧特效不存在");
        }

        // Reports the tree as on fire by sending true with its transform.
        Game.Core.GlobalEventSystem.Fire(new Game.Core.BaseEvent("game.fire_item", new object[] { true, transform }));
      }
    }

    public override void StateLateUpdate()
    {
      base.StateLateUpdate();

      if (burnState != 0)
      {
        // The stage advances once burnTime passes 6 seconds, and burnTime then restarts from 0.
        burnTime += Time.deltaTime;

        if (burnTime > 6f)
        {
          burnState++;
          burnTime = 0;

          if (burnState == 2)
          {
            SetFireEfcParm(0.6f, 0.9f);
          }
          else if (burnState == 3)
          {
            SetFireEfcParm(0.7f, 1f);
          }
          else if (burnState == 4)
          {
            SetFireEfcParm(0.8f, 1.1f);
          }
          else if (burnState == 5)
          {
            SetFireEfcParm(0.9f, 1.2f);
          }
          else if (burnState == 6)
          {
            SetFireEfcParm(0.7f, 1.1f);
          }
          else if (burnState == 7)
          {
            SetFireEfcParm(0.5f, 0.8f);
          }
          else if (burnState == 8)
          {
            SetFireEfcParm(0.5f, 0.6f);
          }

          // Stages 2 to 7 show the sprite named after the stage number, so stage 5 shows "5".
          if (burnState <= 7)
          {
            ChangeSprite(burnState.ToString());
          }
          else if (burnState < 10)
          {
            // Stages 8 and 9 show sprites "7" and "8", and both send the false fire event.
            if (burnState == 8)
            {
              Singleton<GamePoolManager>.Instance.Despawn(fireEfc);
              fireEfc = null;

              ShowSmokeEfc();
            }

            ChangeSprite((burnState - 1).ToString());
            Game.Core.GlobalEventSystem.Fire(new Game.Core.BaseEvent("game.fire_item", new object[] { false, transform }));
          }
          else
          {
            if (smokeEfc != null)
            {
              Singleton<GamePoolManager>.Instance.Despawn(smokeEfc);
              smokeEfc = null;
            }

            // After stage 9 the tree returns to sprite "1" and burnState 0, so StartBurn works
            // again.
            ChangeSprite("1");
            burnState = 0;
            fireEfc = null;
          }
        }
      }
    }

    private void ShowSmokeEfc()
    {
      if (smokeEfc == null)
        smokeEfc = Singleton<GamePoolManager>.Instance.Spawn(PathConst.EFFECT + "efc_smoke_2");

      if (smokeEfc != null)
      {
        smokeEfc.SetParent(transform);
        smokeEfc.localScale = Vector3.one;
        smokeEfc.localPosition = new Vector3(0, 0.2f, -0.00001f);
      }
      else
      {
        Trace.LogError("烟雾特效不存在");
      }
    }

    private void ChangeSprite(string spriteName)
    {
      PlayAnimation(spriteName);

      if (sprite != null && sprite.sprite != null)
      {
        // 位置调整
        float offsetH = (originalH - sprite.sprite.bounds.size.y) / 2;
        // offsetH is half the change in height; with originalH 4 and a new height of 3 the model
        // drops 0.5, which keeps the bottom edge in place when the sprite's pivot is centred.
        model.localPosition = new Vector3(model.localPosition.x, originalY - offsetH, model.localPosition.z);
      }
    }

    public void SetFireEfcParm(float size, float speed)
    {
      if (fireEfc != null)
      {
        // The flame prefab must have a child named "Model" that carries the ParticleSystem.
        ParticleSystem particle = fireEfc.Find("Model").GetComponent<ParticleSystem>();
        var main = particle.main;
        main.startSize = size;
        main.startSpeed = speed;
      }
    }

    public void SetSmokeEfcParm(bool loop)
    {
      if (smokeEfc != null)
      {
        // The smoke prefab must have a child named "Smoke" that carries the ParticleSystem.
        ParticleSystem particle = smokeEfc.Find("Smoke").GetComponent<ParticleSystem>();
        var main = particle.main;
        main.loop = loop;
      }
    }
  }
}
