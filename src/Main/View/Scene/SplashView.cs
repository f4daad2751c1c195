/*
 * Plays an intro in which the icon walks from 5 units left of LeftPoint to 5 units right of
 * RightPoint in about 5.5 seconds, popping trigger points with sounds on the way. OnLoaded reads
 * the marker positions and starts MainLoop on Client.Instance. The loop moves the icon once per
 * frame and asks the controller to close the view when the walk ends. Pressing the close mask asks
 * for the same close at any time.
 */
using DG.Tweening;
using Game.Core;
using Game.Core.Loader;
using Game.Main.Controller;
using Game.Main.Event;
using Game.Main.Model.Scene;
using Game.Manager;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Game.Main.View.Scene
{
    /// <summary>
    /// 欢迎界面
    /// </summary>
    public class SplashView : BaseView
    {
        private SceneController clr;
        //小巫女
        private Transform icon;
        //小巫女移动Y轴
        private float iconY;
        //小巫女移动开始X轴
        private float startX;
        //小巫女移动结束X轴
        private float endX;
        //小巫女当前X轴
        private float curX;
        //小巫女每一步移动X轴距离
        private float step;
        //小巫女移动X轴距离
        private float moveX;
        //触发点
        private Transform[] points;
        //小巫女当前走到第一象限
        private int curStepIndex = 0;
        //当前触发点索引
        private int curPointIndex = 0;
        //关闭按钮
        private GameObject closeMask;
        //移动速度
        private float moveSpeed;
        //步数
        private const int STEP_NUM = 9;
        public SplashView(SceneController clr):base("prefabs/ui/scene/splashview",UIManager.Instance.uiLayer)
        {
            viewName = "SplashView";
            this.clr = clr;
        }
        protected override void OnLoaded()
        {
            icon = GetChild("Icon");
            iconY = icon.position.y;
            startX = GetChild("LeftPoint").position.x;
            endX = GetChild("RightPoint").position.x;
            // The step is taken from the markers before endX is extended, so the nine trigger
            // thresholds span exactly LeftPoint to RightPoint even though the walk starts and ends
            // 5 units beyond them.
            step = (endX - startX) / STEP_NUM;

            Transform pointsContainer = GetChild("Points"); 
            points = new Transform[pointsContainer.childCount];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = pointsContainer.GetChild(i);
            }
            curX = startX - 5;
            endX = endX + 5;
            // Speed covers the extended distance in 5.5 seconds. For example, markers at -3 and 3
            // give a walk from -8 to 8, which is 16 units at about 2.91 units per second.
            moveSpeed = (endX - curX) / 5.5f;
            icon.position = new Vector3(curX, iconY, 0);

            closeMask = GetChild("CloseMask").gameObject;
            UIEventSystem.Get(closeMask).AddEventListener(EventTriggerType.PointerDown, OnCloseMaskDown);

            Client.Instance.StartCoroutine(MainLoop());
        }
        public IEnumerator MainLoop()
        {
            // The loop stops once the view's transform is gone. It also stops on the frame after
            // the close request, once curX has passed endX.
            while (this.transform != null)
            {
                if (curX >= endX) break;
                
                curX += Time.deltaTime * moveSpeed;
                icon.position = new Vector3(curX, iconY, 0);

                //移动到触发点
                if (curStepIndex < STEP_NUM && curX >= startX + (curStepIndex+1) * step)
                {
                    // At most one threshold is passed per frame, and only step indices 2 to 5 fire
                    // a point. Up to four points are therefore used in order, with sounds 1 to 4,
                    // so the Points container needs at least four children.
                    if (curStepIndex > 1 && curStepIndex < 6)
                    {
                        points[curPointIndex].position = new Vector3(startX + (curStepIndex + 1) * step, icon.position.y, icon.position.z);
                        points[curPointIndex].GetComponent<Animator>().Play("Anim",0);
                        Singleton<AudioManager>.Instance.PlaySound("sound_bug_point_" + (curPointIndex + 1));
                        curPointIndex++;
                    }
                    curStepIndex++;
                }

                if (curX >= endX)
                {
                    clr.OnSplashViewClose();
                }

                yield return new WaitForEndOfFrame();
            }
        }
        private void OnCloseMaskDown(BaseEventData evt)
        {
            clr.OnSplashViewClose();
        }
    }
}
