/*
 * Drives a cloud that lives 12 to 17 s, can arrive by an automatic glide, and can be dragged but
 * not below y 3.92. It rains once clicked and fades out at the end. Fly sets up a 1 s glide-in and
 * writes its end point to archiveData. StateLateUpdate advances either that glide or a slowing
 * rise that MouseUp starts when the cloud is released below 3.92. The last 0.7 s of life fade the
 * cloud and its rain, a second click cuts life down to that fade, and DestroyCloud releases the
 * rain and asks for removal through events.
 */
using UnityEngine;
using Game.Const;
using Game.Core;
using Game.Main.Model.Scene;
using Game.Manager;

namespace Game.Component.Item
{
    /// <summary>
    /// 云朵物件
    /// </summary>
    public class CloudItem : SpriteItem
    {
        /// <summary>
        /// 剩余存在时间
        /// </summary>
        public float lifeTime;
        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool isDestroy;
        /// <summary>
        /// 点击次数，2次直接消失
        /// </summary>
        public int clickNum;
        /// <summary>
        /// 透明度
        /// </summary>
        private float alpha;
        /// <summary>
        /// x轴速度
        /// </summary>
        private float speedX;
        /// <summary>
        /// y轴速度
        /// </summary>
        private float speedY;
        /// <summary>
        /// 重力加速度
        /// </summary>
        private float g;
        /// <summary>
        /// 飞行时间
        /// </summary>
        private float flyTime;
        /// <summary>
        /// 是否飞行中
        /// </summary>
        private bool isFly;
        /// <summary>
        /// 飞行类型，0 自然飞行 1 点击飞向太阳飞行
        /// </summary>
        private int flyType;
        /// <summary>
        /// 雨效果
        /// </summary>
        private Transform rainEfc;
        /// <summary>
        /// 目标Y坐标
        /// </summary>
        private float targetY;

        private void Start()
        {
            // Integer overload, giving a whole number of seconds from 12 to 17.
            lifeTime = Random.Range(12, 18);
        }

        public override void Init(ItemArchiveData archiveData)
        {
            base.Init(archiveData);
            // The saved position is used only when both coordinates are non-zero; otherwise the
            // cloud keeps its current position.
            if (archiveData.x != 0 && archiveData.y != 0)
            {
                transform.localPosition = new Vector3(archiveData.x, archiveData.y, -data.zDistance);
            }
        }

        public override void StateLateUpdate()
        {
            base.StateLateUpdate();
            if (isDestroy)
            {
                return;
            }

            if (lifeTime <= 0)
            {
                // DestroyCloud sets isDestroy, so this branch runs only once.
                DestroyCloud();
                return;
            }
            else
            {
                lifeTime -= Time.deltaTime;
            }

            //移动和消失效果
            if (isFly)
            {
                if (flyType == 0)
                {
                    // During the glide-in, the cloud moves at speedX and speedY per second for 1 s
                    // and fades in over the first 0.5 s. At 1 s it snaps to the end point Fly
                    // saved in archiveData, which is where 1 s at that speed lands.
                    if (flyTime < 1)
                    {
                        flyTime += Time.deltaTime;
                        if (flyTime >= 1)
                        {
                            transform.localPosition = new Vector3(archiveData.x, archiveData.y, -data.zDistance);
                            isFly = false;
                        }
                        else
                        {
                            transform.localPosition += new Vector3(speedX * Time.deltaTime, speedY * Time.deltaTime, 0f);
                        }
                        if (flyTime < 0.5f)
                        {
                            SetAlpha(flyTime / 0.5f);
                        }
                    }
                }
                else if (flyTime < 1)
                {
                    flyTime += Time.deltaTime;
                    // During the rise after release, speed starts at 6 × the gap below 3.92 and g
                    // equals that speed, so it drops to zero after 1 s. For example, a release at
                    // targetY 3.42 gives speed 3, and the cloud rises about 1.5 units while
                    // slowing.
                    speedY -= Time.deltaTime * g;

                    if (flyTime >= 1)
                    {
                        transform.localPosition += new Vector3(0, speedY * Time.deltaTime, 0f);
                        isFly = false;
                    }
                    else
                    {
                        transform.localPosition += new Vector3(0, speedY * Time.deltaTime, 0f);
                    }
                }
            }
            // In the final fade, alpha = lifeTime / 0.7 and the rain gets half of it, so 0.35 s
            // left gives 0.5 and 0.25.
            if (lifeTime < 0.7f)
            {
                alpha = lifeTime / 0.7f;
                SetAlpha(alpha);
                SetRainEfcParm(alpha / 2);
            }
        }

        public override void MouseDown(Vector2 mousePos)
        {
            // targetY is updated even during a flight, so MouseUp always sees the latest pointer
            // height.
            targetY = mousePos.y + difVal.y;

            if (isFly)
            {
                return;
            }

            base.MouseDown(mousePos);
        }

        public override void MouseDrag(Vector2 mousePos)
        {
            targetY = mousePos.y + difVal.y;

            if (isFly)
            {
                return;
            }

            // This keeps the cloud at y 3.92 or above while it is dragged, with difVal preserving
            // the grab offset.
            if (targetY < 3.92f)
            {
                SetPosition(mousePos.x + difVal.x, 3.92f, transform.position.z, true);
            }
            else
            {
                SetPosition(mousePos.x + difVal.x, mousePos.y + difVal.y, transform.position.z, true);
            }
        }

        public override bool MouseUp()
        {
            if (isFly)
            {
                return false;
            }

            // The check uses the pointer height, since the cloud itself is held at 3.92 while
            // dragged; a release below that line starts the rise.
            if (targetY < 3.92)
            {
                isFly = true;
                flyType = 1;
                speedY = (3.92f - targetY) * 6;
                g = speedY;
                flyTime = 0;
            }

            clickNum += 1;
            // From the second click on, life is cut to 0.7 s so the final fade starts at once; a
            // shorter remaining life is left alone.
            if (clickNum > 1 && lifeTime > 0.7f)
            {
                lifeTime = 0.7f;
            }
            // Rain starts on the first release and is never spawned a second time.
            ShowRain();
            return false;
        }

        /// <summary>
        /// 显示雨的效果
        /// </summary>
        private void ShowRain()
        {
            // Rain is spawned once per cloud, and the "game.show_rain" event announces it with the
            // cloud's transform.
            if (rainEfc == null)
            {
                rainEfc = GamePoolManager.Instance.Spawn(PathConst.EFFECT + "efc_rain");
                rainEfc.SetParent(model);
                rainEfc.localPosition = new Vector3(0f, 0f, 0.0001f);
                rainEfc.localScale = Vector3.one;
                SetRainEfcParm(1);
                GlobalEventSystem.Fire(new BaseEvent("game.show_rain", new object[]{true, transform}));
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void DestroyCloud()
        {
            isDestroy = true;
            if (rainEfc != null)
            {
                // The rain goes back to the pool; the false show_rain event fires even if no rain
                // was ever shown.
                GamePoolManager.Instance.Despawn(rainEfc);
                rainEfc = null;
            }
            GlobalEventSystem.Fire(new BaseEvent("game.show_rain", new object[]{false, transform}));
            GlobalEventSystem.Fire(new BaseEvent("game.remove_item", itemIndex));
        }

        /// <summary>
        /// 自动飞行
        /// </summary>
        public void Fly()
        {
            // The cloud starts invisible and 3.6 above its current spot, then glides; speedX is 1
            // to 3 in a random direction and speedY is -1 to 1.5.
            alpha = 0;
            isFly = true;
            flyType = 0;
            SetAlpha(alpha);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 3.6f, -data.zDistance);

            if (Random.Range(0, 2) == 0)
            {
                speedX = Random.Range(-3f, -1f);
            }
            else
            {
                speedX = Random.Range(1f, 3f);
            }
            speedY = Random.Range(-1f, 1.5f);

            // This is the end point of the 1 s glide, which StateLateUpdate uses to snap the cloud
            // into place.
            archiveData.x = transform.localPosition.x + speedX;
            archiveData.y = transform.localPosition.y + speedY;
        }

        /// <summary>
        /// Sets the start-colour alpha of the "Model" child particle system, which affects
        /// particles emitted from then on.
        /// </summary>
        public void SetRainEfcParm(float alpha)
        {
            if (rainEfc != null)
            {
                ParticleSystem ps = rainEfc.Find("Model").GetComponent<ParticleSystem>();
                ParticleSystem.MainModule main = ps.main;
                main.startColor = new ParticleSystem.MinMaxGradient(new Color(1f, 1f, 1f, alpha));
            }
        }
    }
}
