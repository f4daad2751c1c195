/*
 * Treats every child of the model as an eye and blinks each one on its own random timer of 3 to 10
 * seconds. blinkTimes counts down while an eye is open and counts up as elapsed time while it
 * blinks, and isBlinks says which meaning applies.
 */
using UnityEngine;
using Game.Main.Model.Scene;

namespace Game.Component.Item
{
  public class WoodItem : SpriteItem
  {
    private Transform[] eyes;
    private float[] blinkTimes;
    private bool[] isBlinks;

    public override void Init(ItemArchiveData archiveData)
    {
      base.Init(archiveData);

      int count = model.childCount;
      eyes = new Transform[count];
      blinkTimes = new float[count];
      isBlinks = new bool[count];
      for (int i = 0; i < count; i++) 
      {
        eyes[i] = model.GetChild(i);
        // The first blink of each eye comes after a random 3 to 10 seconds.
        blinkTimes[i] = Random.Range(3f, 10f);
        isBlinks[i] = false;
      }
    }

    public override void StateUpdate()
    {
      base.StateUpdate();

      for (int i = 0; i < isBlinks.Length; i++) 
      {
        if (isBlinks[i]) 
        {
          // A blink squashes the eye's y scale from 1 to 0 over 0.2 seconds, restores it over the
          // next 0.2, and then draws a new countdown.
          if (blinkTimes[i] <= 0.2f) 
          {
            eyes[i].localScale = new Vector3(1f, 1f - blinkTimes[i] / 0.2f, 1f);
          }
          else if (blinkTimes[i] < 0.4) 
          {
            eyes[i].localScale = new Vector3(1f, (blinkTimes[i] - 0.2f) / 0.2f, 1f);
          }
          else 
          {
            eyes[i].localScale = new Vector3(1f, 1f, 1f);
            isBlinks[i] = false;
            blinkTimes[i] = Random.Range(3f, 10f);
          }

          blinkTimes[i] += Time.deltaTime;
        }
        else 
        {
          // When the countdown reaches 0, the eye starts blinking with elapsed time 0.
          blinkTimes[i] -= Time.deltaTime;
          if (blinkTimes[i] <= 0) 
          {
            isBlinks[i] = true;
            blinkTimes[i] = 0;
          }
        }
      }
    }
  }
}
