/*
 * Plays a one-shot bird animation on a click: a child "Bird" rises out of the nest, rocks from
 * side to side while the click sound plays, then shrinks away. MouseDown plays a random click clip
 * on a lazily created audio player and starts the PlayBirdAnim coroutine on Client.Instance. The
 * end of the coroutine depends on that player, since the rocking phase lasts until at least 1.4 s
 * have passed and the clip has stopped. isPlayingBirdAnim blocks new clicks until the bird is
 * hidden again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Core;
using Game.Manager;
using Game.Main.Model.Scene;

namespace Game.Component.Item
{
    /// <summary>
    /// 鸟窝物件
    /// </summary>
    public class BirdNestItem : SpriteItem
    {
        /// <summary>
        /// 是否正在播放小鸟动画
        /// </summary>
        private bool isPlayingBirdAnim;
        /// <summary>
        /// 是否播放完声音
        /// </summary>
        private bool isAudioStop;
        /// <summary>
        /// 动画时间
        /// </summary>
        private float birdAnimTime;
        /// <summary>
        /// 消失时间
        /// </summary>
        private float disappearTime;
        /// <summary>
        /// 当前角度
        /// </summary>
        private float curAngle;
        /// <summary>
        /// 抖动角度
        /// </summary>
        private float shakeAngle;

        private void Start()
        {
        }

        public override void Init(ItemArchiveData archiveData)
        {
            base.Init(archiveData);
        }

        public override void MouseDown(Vector2 mousePos)
        {
            // Clicks are ignored while the bird animation runs or the base item's isShake is set,
            // so one click cannot start a second coroutine.
            if (isPlayingBirdAnim || isShake)
            {
                return;
            }

            if (audioPlayer == null)
            {
                audioPlayer = AudioManager.Instance.CreateAudioPlayer();
            }
            // A new clip starts only when the player is idle; the animation still starts even when
            // no clip is played.
            if (!audioPlayer.source.isPlaying && data.clickSound != null)
            {
                AudioManager.Instance.PlayAudio(data.clickSound[Random.Range(0, data.clickSound.Length)], false, audioPlayer);
            }

            // The coroutine runs on Client.Instance rather than on this component, and its loop
            // checks transform itself so it stops once the item is gone.
            Client.Instance.StartCoroutine(PlayBirdAnim());
        }

        private IEnumerator PlayBirdAnim()
        {
            // All timers and the swing are reset on each run, so a replay starts from the same
            // pose.
            isPlayingBirdAnim = true;
            isAudioStop = false;
            birdAnimTime = 0;
            disappearTime = 0;
            curAngle = 0;
            // The swing amplitude is 8 degrees; its sign flips at each end to mark the direction
            // of the next swing.
            shakeAngle = 8;

            Transform bird = model.Find("Bird");
            // The bird starts flat (y scale 0) and upright, and is then shown.
            bird.localScale = new Vector3(1f, 0f, 1f);
            bird.eulerAngles = Vector3.zero;
            bird.gameObject.SetActive(true);

            while (transform != null && isPlayingBirdAnim)
            {
                //按照动画效果，播放A->B->C
                //A：升起鸟
                //B：鸟在巢上抖动
                //C：鸟飞走

                if (isAudioStop)
                {
                    //C：鸟消失
                    if (disappearTime < 0.1)
                    {
                        disappearTime += Time.deltaTime;
                        if (disappearTime >= 0.1)
                        {
                            bird.localScale = new Vector3(1f, 0f, 1f);
                            bird.gameObject.SetActive(false);
                            isPlayingBirdAnim = false;
                        }
                        else
                        {
                            // During the shrink, y scale goes from 1 to 0 over 0.1 s, so 0.05 s in
                            // gives 0.5. The frame that reaches 0.1 s hides the bird and ends the
                            // loop.
                            bird.localScale = new Vector3(1f, 1f - disappearTime / 0.1f, 1f);
                        }
                    }
                }
                else
                {
                    birdAnimTime += Time.deltaTime;
                    // After 1.4 s the rocking ends as soon as the clip is no longer playing.
                    // continue re-enters the loop without yielding, so the shrink begins in the
                    // same frame.
                    if (birdAnimTime > 1.4f)
                    {
                        if (audioPlayer == null || audioPlayer.source == null || !audioPlayer.source.isPlaying)
                        {
                            isAudioStop = true;
                            continue;
                        }
                    }

                    // The rise lasts until the bird is at full height, so the frame that passes
                    // 0.1 s sets the whole scale.
                    if (bird.localScale.y < 1f)
                    {
                        //A：鸟升起
                        if (birdAnimTime >= 0.1)
                        {
                            bird.localScale = new Vector3(1f, 1f, 1f);
                        }
                        else
                        {
                            bird.localScale = new Vector3(1f, birdAnimTime / 0.1f, 1f);
                        }
                    }
                    else if (curAngle < shakeAngle)
                    {
                        //B：鸟抖动
                        curAngle += Time.deltaTime * shakeAngle * 10;

                        // The angle moves toward the current target at shakeAngle × 10 = 80
                        // degrees per second; on reaching it, the angle is clamped and the target
                        // flips side. The first swing, 0 to 8, takes 0.1 s, and each later 8 to -8
                        // swing takes 0.2 s.
                        if (curAngle >= shakeAngle)
                        {
                            curAngle = shakeAngle;
                            shakeAngle = -shakeAngle;
                        }

                        bird.eulerAngles = new Vector3(0, 0, curAngle);
                    }
                    else if (curAngle >= shakeAngle)
                    {
                        // This is the same step with a negative shakeAngle, lowering the angle
                        // until it reaches the target.
                        curAngle += Time.deltaTime * shakeAngle * 10;

                        if (curAngle <= shakeAngle)
                        {
                            curAngle = shakeAngle;
                            shakeAngle = -shakeAngle;
                        }

                        bird.eulerAngles = new Vector3(0, 0, curAngle);
                    }
                }

                // The loop advances one step per frame.
                yield return new WaitForEndOfFrame();
            }
        }

        public override void MouseDrag(Vector2 mousePos)
        {
            
        }

        public override bool MouseUp()
        {
            return false;
        }
    }
}
