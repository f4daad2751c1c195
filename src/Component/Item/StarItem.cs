/*
 * Scatters large and small star sprites across the sky by cloning two template children and
 * reusing the clones on later calls, and fades them by tinting their alpha. Init must run first so
 * the templates are found and the lists exist. InitStars then places MAX_NUM large stars, each
 * with two to five small stars around it, reusing stored renderers by index before cloning new
 * ones. SetStarVisible switches the whole model and restores full alpha, while the two-argument
 * SetStarAlpha scales the current alpha and records the twinkle flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Main.Model.Scene;

namespace Game.Component.Item
{
  public class StarItem : SpriteItem
  {
    private GameObject star1;
    private GameObject star2;

    private List<SpriteRenderer> star1s;
    private List<SpriteRenderer> star2s;
    private List<SpriteRenderer> twinkleStars;
    private bool isTwinkle;

    private float MIN_Y = 7f;
    private float MAX_Y = 10f;
    private float MIN_X = 2.06f;
    private float MAX_X = 3.06f;
    private float WIDTH_X = 5.12f;
    private int MAX_NUM = 18;

    public override void Init(ItemArchiveData archiveData)
    {
      base.Init(archiveData);

      star1 = model.Find("Star1").gameObject;
      star2 = model.Find("Star2").gameObject;

      star1s = new List<SpriteRenderer>();
      star2s = new List<SpriteRenderer>();
      twinkleStars = new List<SpriteRenderer>();
    }

    // 随机生成星星样子
    public void InitStars()
    {
      Transform parent = star1.transform.parent;
      int star2Index = 0;

      for (int i = 0; i < MAX_NUM; i++)
      {
        // Each large star gets its own horizontal slot of width WIDTH_X, shifted by MIN_X to MAX_X
        // and negated, so the row runs leftward: i = 2 lands between -12.30 and -13.30.
        float xLocation = -Random.Range(i * WIDTH_X + MIN_X, i * WIDTH_X + MAX_X);
        // The y range is narrowed by 1 on each side, so large stars sit between 8 and 9.
        float yLocation = Random.Range(MIN_Y + 1f, MAX_Y - 1f);

        Transform star;
        // A clone left by an earlier InitStars call is moved rather than recreated, so repeated
        // calls keep the large-star count at MAX_NUM.
        if (i < star1s.Count)
        {
          star = star1s[i].transform;
        }
        else
        {
          star = CreateStar(star1, parent).transform;
          star1s.Add(star.GetComponent<SpriteRenderer>());
        }

        star.transform.localPosition = new Vector3(xLocation, yLocation, 0);

        // 随机生成2到5个小星星
        int smallNum = Random.Range(2, 6);

        // smallNum is drawn from 2 to 5, because the integer form of Random.Range excludes its
        // upper bound.
        for (int j = 0; j < smallNum; j++)
        {
          Transform smallStar;
          // star2Index runs across all large stars, so small stars share one pool; clones from an
          // earlier, larger draw that go unused keep their old positions.
          if (star2Index < star2s.Count)
          {
            smallStar = star2s[star2Index].transform;
          }
          else
          {
            smallStar = CreateStar(star2, parent).transform;
            star2s.Add(smallStar.GetComponent<SpriteRenderer>());
          }

          // Small stars are offset from their large star by -2 to 2 in x and -2 to 1 in y.
          smallStar.transform.localPosition = new Vector3(xLocation + Random.Range(-2f, 2f), yLocation + Random.Range(-2f, 1f), 0);

          star2Index++;
        }
      }
    }

    // 克隆
    private GameObject CreateStar(GameObject star, Transform parent)
    {
      // The clone is put under the template's parent with unit scale and made active, so it shows
      // even when the template itself is hidden.
      GameObject newStar = GameObject.Instantiate(star);
      newStar.transform.SetParent(parent);
      newStar.transform.localScale = Vector3.one;
      newStar.SetActive(true);

      return newStar;
    }

    public void SetStarVisible(bool val)
    {
      model.gameObject.SetActive(val);

      if (val)
        SetStarAlpha(1f);
    }

    /// <summary>
    /// Sets every star's alpha to val outright. A one-argument call such as SetStarAlpha(1f) binds
    /// here, because C# prefers the overload without defaulted parameters.
    /// </summary>
    public void SetStarAlpha(float val)
    {
      for (int i = 0; i < star1s.Count; i++)
      {
        star1s[i].color = new Color(1f, 1f, 1f, val);
      }

      for (int i = 0; i < star2s.Count; i++)
      {
        star2s[i].color = new Color(1f, 1f, 1f, val);
      }
    }

    /// <summary>
    /// Multiplies each star's current alpha, so two calls with 0.5 leave 0.25. When isJudgeTwinkle
    /// is true, isTwinkle becomes true only for val of 1 or more.
    /// </summary>
    public void SetStarAlpha(float val, bool isJudgeTwinkle = true)
    {
      for (int i = 0; i < star1s.Count; i++)
      {
        star1s[i].color = new Color(1f, 1f, 1f, val * star1s[i].color.a);
      }

      for (int i = 0; i < star2s.Count; i++)
      {
        star2s[i].color = new Color(1f, 1f, 1f, val * star2s[i].color.a);
      }

      if (isJudgeTwinkle)
      {
        if (val >= 1f)
        {
          isTwinkle = true;
        }
        else
        {
          isTwinkle = false;
        }
      }
    }
  }
}
