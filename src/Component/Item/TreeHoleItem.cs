/*
 * Pops a bug out of a tree hole on click and plays a hand-timed animation: it grows, rocks left
 * and right, settles, pauses, then shrinks and hides. MouseDown starts the animation and plays a
 * sound only when none is playing, so clicks during playback are ignored. StateUpdate runs one
 * branch per frame chosen by animStage, with time counting the seconds spent in that stage, and
 * GoToNextStage advances the stage and zeroes the timer. The whole run lasts about 1.6 seconds.
 */
using Game.Const;
using Game.Core;
using Game.Main.Model.Scene;
using Game.Manager;
using UnityEngine;

namespace Game.Component.Item
{
  public class TreeHoleItem : SpriteItem
  {
    private Transform bug;
    /// <summary>
    /// isPlaying is true from the click until stage 9 finishes.
    /// </summary>
    private bool isPlaying;
    private float time;
    private int animStage;

    public override void Init(ItemArchiveData archiveData)
    {
      base.Init(archiveData);

      bug = model.Find("Bug");
    }

    public override void MouseDown(Vector2 mousePos)
    {
      if (!isPlaying)
      {
        isPlaying = true;
        animStage = 0;

        Singleton<AudioManager>.Instance.PlaySound("sound_bug", 0);
      }
    }

    public override void StateUpdate()
    {
      if (isPlaying)
      {
        // Stage 0 lasts one frame: the bug is shown at zero scale.
        if (animStage == 0)
        {// 出来
          bug.localScale = new Vector3(0, 0, 1);
          bug.gameObject.SetActive(true);
          GoToNextStage();
        }
        else if (animStage == 1)
        {// 放大
          if (time >= 0.2f)
          {
            bug.localScale = new Vector3(1, 1, 1);
            GoToNextStage();
          }
          else
          {
            // time * 5 reaches full scale at 0.2 seconds.
            bug.localScale = new Vector3(time * 5, time * 5, 1);
          }
        }
        else if (animStage == 2)
        {// 左左
          // Stage 2 turns the bug from 0 to 10 degrees over 0.1 seconds.
          if (time >= 0.1f)
          {
            bug.localEulerAngles = new Vector3(0, 0, 10);
            GoToNextStage();
          }
          else
          {
            bug.localEulerAngles = new Vector3(0, 0, time * 100);
          }
        }
        else if (animStage == 3 || animStage == 5)
        {// 右右
          // Stages 3 to 6 make two full swings between 10 and -10 degrees, each taking 0.2
          // seconds.
          if (time >= 0.2f)
          {
            bug.localEulerAngles = new Vector3(0, 0, -10);
            GoToNextStage();
          }
          else
          {
            // (0.1 - time) * 100 goes from 10 to -10 degrees as time runs from 0 to 0.2.
            bug.localEulerAngles = new Vector3(0, 0, (0.1f - time) * 100);
          }
        }
        else if (animStage == 4 || animStage == 6)
        {// 左左
          if (time >= 0.2f)
          {
            bug.localEulerAngles = new Vector3(0, 0, 10);
            GoToNextStage();
          }
          else
          {
            // (time - 0.1) * 100 goes from -10 back to 10 degrees over the same 0.2 seconds.
            bug.localEulerAngles = new Vector3(0, 0, (time - 0.1f) * 100);
          }
        }
        else if (animStage == 7)
        {// 右回位
          if (time >= 0.1f)
          {
            bug.localEulerAngles = new Vector3(0, 0, 0);
            GoToNextStage();
          }
          else
          {
            // The bug turns back from 10 to 0 degrees over 0.1 seconds.
            bug.localEulerAngles = new Vector3(0, 0, (0.1f - time) * 100);
          }
        }
        else if (animStage == 8)
        {// 停顿
          if (time >= 0.2f)
          {
            GoToNextStage();
          }
        }
        else if (animStage == 9)
        {// 缩小隐藏
          if (time >= 0.2f)
          {
            bug.localScale = new Vector3(0, 0, 0);
            bug.gameObject.SetActive(false);
            // animStage stays at 9 and time is not cleared; the next MouseDown sets stage 0, whose
            // GoToNextStage zeroes time.
            isPlaying = false;
          }
          else
          {
            bug.localScale = new Vector3(1 - time * 5, 1 - time * 5, 1);
          }
        }

        // time grows after the branch runs, so the first frame of each stage sees 0.
        time += Time.deltaTime;
      }
    }

    private void GoToNextStage()
    {
      animStage++;
      time = 0;
    }
  }
}
