/*
 * Builds and turns a wheel of eight item slots that pages through the scene model's origami
 * config. Init loads the prefab asynchronously; the load handler wires each slot, fills the slots
 * and fires LOAD_COMPLETE, so other members need that event first. Callers turn a pointer into an
 * angle with CalOriginPos and CalAngle and apply it with SetWheelRotation. Whenever the rotation
 * leaves the window around the current 45-degree stop, the stop moves by 45 and one slot is
 * refilled with a neighbouring config entry.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Core;
using Game.Const;
using Game.Manager;
using Game.Core.Loader;
using Game.Main.Event;
using Game.Main.Model.Scene;
using Game.Component.Item;
using BasicScript.Component;
using BasicScript;


namespace Game.Main.View.Scene
{
    /// <summary>
    /// 转盘
    /// </summary>
    public class Wheel:EventObject
    {
        public Wheel()
        {
        }
        public override void Init()
        {
            model = Singleton<SceneModel>.Instance;
            ResourceLoader loader = new ResourceLoader("prefabs/map/wheel","wheel.prefab",false);
            loader.Bind(LoadEvent.LOAD_COMPLETE, OnResourceLoadComplete);
            loader.Load();
        }

        private void OnResourceLoadComplete(BaseEvent evt)
        {
            ResourceLoader loader = evt.sender as ResourceLoader;

            wheel = GameObject.Instantiate((GameObject)loader.resource).transform;
            wheel.name = "Wheel";
            wheel.localPosition = new Vector3(0, 0, 0);

            sprites = wheel.GetComponent<SpriteAssets>();
            content = wheel.Find("Content");
            // Content, BtnBook and Items are each shifted right by the camera's wSize in local
            // space. Items is a separate hierarchy from Content, so SetItemsPos copies positions
            // across after each rotation.
            content.localPosition = new Vector3(CameraManager.Instance.wSize,0,0);
            contentPos = new Transform[content.childCount];
            for (int i = 0; i < contentPos.Length; i++)
            {
                contentPos[i] = content.GetChild(i);
            }
            //brnbook
            btnBook = wheel.Find("BtnBook");
            btnBook.localPosition = new Vector3(CameraManager.Instance.wSize, 0, 0);
            btnBook.Find("Close").gameObject.layer = (int)LayerSortingOrder.HINT;
            btnBook.Find("CloseSmall").gameObject.layer = (int)LayerSortingOrder.HINT;
            //items
            items = wheel.Find("Items");
            items.localPosition = new Vector3(CameraManager.Instance.wSize, 0, 0);
            items.gameObject.layer = (int)LayerSortingOrder.WHEEL_ITEM;
            itemContainers = new Transform[items.childCount];
            itemData = new WheelItemData[itemContainers.Length];
            for (int i = 0; i < itemContainers.Length; i++)
            {
                itemContainers[i] = items.GetChild(i);
                itemData[i] = new WheelItemData();

                // Each item container must hold the sprite as child 0 and the lock object as child
                // 1. wheelIndex records the slot so GetItemContainerPosition can find it.
                GameObject item = itemContainers[i].GetChild(0).gameObject;
                item.layer = (int)LayerSortingOrder.HINT;
                itemData[i].sprite = item.GetComponent<SpriteRenderer>();
                itemData[i].script = item.AddComponent<WheelItem>();
                itemData[i].script.wheelIndex = i;

                itemData[i].script.lockObj = itemContainers[i].GetChild(1).gameObject;
            }
            //finger
            finger = wheel.Find("Finger");
            fingerSprite = finger.Find("Sprite").GetComponent<SpriteRenderer>();
            // Setup order matters: the angle window is set, containers are placed, and slots are
            // filled. The silent 90-degree rotation then passes the 330..390 window once (90 is
            // treated as 450), moving curAngle to 45 and refilling slot 2.
            SetCurAngle(0);
            SetItemsPos();
            // set items sprite
            InitItems();
            SetWheelRotation(90f,false);

            // The loader is destroyed once its prefab has been instantiated. LOAD_COMPLETE is then
            // fired again from this Wheel to its own listeners.
            loader.Destroy();
            Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
        }
        //摇树
        public void ShakeTree()
        {
            // Nothing shakes when BtnBook has no Tree child. The ShakeObject is added on first use
            // and reused afterwards.
            Transform tree = btnBook.Find("Tree");
            if (tree != null)
            {
                ShakeObject so = tree.GetComponent<ShakeObject>();
                if (so == null)
                {
                    so = tree.gameObject.AddComponent<ShakeObject>();
                }
                if (so != null)
                {
                    so.IsShake(true);
                }
            }
        }
        private SceneModel model;

        #region 转盘内容部分
        private Transform wheel;
        private Transform content;
        private Transform items;
        //content中物件的位置组
        private Transform[] contentPos;
        //item物体组
        private Transform[] itemContainers;
        //item数据组
        private WheelItemData[] itemData;
        //每个物体的在机关数据配置表中的下标数组
        private int[] itemIndexs;
        //content和btnBook的原始位置（两个物体在同一位置）
        private Vector2 originPos;
        //书的按钮
        private Transform btnBook;
        //旋转的角度方向
        private Vector2 angleDir = new Vector2(1, 0);
        //手指朝右方开始计算角度
        //固定角度的值
        //注意：在转盘中，物体左侧是向上，右侧是向下
        private int curAngle;
        /// <summary>
        /// Lower bound of the current stop's window; reaching it or going below steps curAngle back
        /// by 45.
        /// </summary>
        private int leftAngle;
        /// <summary>
        /// Upper bound, which can be above 360 (390 or 420) so angles just past zero can be
        /// compared without wrapping.
        /// </summary>
        private int rightAngle;
        private SpriteAssets sprites;
        private Transform finger;
        private SpriteRenderer fingerSprite;
        //滚动音效
        private int curAudioIndex;

        private void InitItems()
        {
            // 初始化
            int index = 0;
            // Slots 7 down to 4 get config indices 0, 1, 2, 3, and slots 0 to 3 count down from
            // the entry before slot 7's. With 10 entries the array is 9,8,7,6,3,2,1,0, so entries
            // 4 and 5 are not placed at start. Indices wrap to 0 when there are fewer than four
            // entries.
            itemIndexs = new int[8];
            for (int i = 7; i >= 4; i--)
            {
                itemIndexs[i] = index;
                index++;
                if (index >= model.origamiConfig.Length)
                {
                    index = 0;
                }
            }
            index = itemIndexs[7];
            for (int i = 0; i < 4; i++)
            {
                index--;
                if (index < 0)
                {
                    index = model.origamiConfig.Length - 1;
                }
                itemIndexs[i] = index;
            }
            for (int i = 0; i < itemIndexs.Length; i++)
            {
                int dataIndex = itemIndexs[i];
                // With an empty config, every slot fails this check and keeps the prefab's sprite.
                if (dataIndex >= 0 && dataIndex < model.origamiConfig.Length)
                {
                    int itemId = model.origamiConfig[dataIndex].itemId;
                    SetWheelItem(itemData[i], itemId);
                }
            }
        }
        public void UpdateItems()
        {
            for (int i = 0; i < itemData.Length; i++)
            {
                WheelItemData data = itemData[i];
                // The sprite object's name holds the item id written by SetWheelItem, so this must
                // run after the slots have been filled.
                int id = int.Parse(data.sprite.gameObject.name);
                // Owned ids (those in origamiData) show at full colour; others are drawn black at
                // 0.39 alpha. The WheelItem's isExist mirrors the same choice.
                if (model.origamiData.Contains(id))
                {
                    data.sprite.color = new Color(1, 1, 1, 1);
                    data.script.isExist = true;
                }
                else
                {
                    data.sprite.color = new Color(0, 0, 0, 0.39f);
                    data.script.isExist = false;
                }
            }
        }
        private void SetWheelItem(WheelItemData data,int itemId)
        {
            data.sprite.sprite = GetSprite(itemId.ToString());
            data.sprite.gameObject.name = itemId.ToString();
            // On iOS, while the save data has not unlocked the puzzles, every id except the two
            // listed shows its lock object. On other platforms the locks are hidden.
            if (ClientConfig.PLATFORM == PlatformType.IOS && !Singleton<SaveManager>.Instance.isUnlockPuzzle && itemId != 1001 && itemId != 1027)
            {
                data.script.lockObj.SetActive(true);
            }
            else
            {
                data.script.lockObj.SetActive(false);
            }
            if (model.origamiData.Contains(itemId))
            {
                data.sprite.color = new Color(1, 1, 1, 1);
                data.script.isExist = true;
            }
            else
            {
                data.sprite.color = new Color(0, 0, 0, 0.39f);
                data.script.isExist = false;
            }
        }
        public void UnlockAllItem()
        {
            for (int i = 0; i < itemData.Length; i++)
            {
                // Only hides the lock objects. Any later SetWheelItem call, such as a slot refill
                // during rotation, sets each lock again from the platform and the save flag.
                itemData[i].script.lockObj.gameObject.SetActive(false);
            }
        }
        private Sprite GetSprite(string val)
        {
            // Linear search by sprite name, which is the item id as text. It returns null when
            // nothing matches.
            for (int i = 0; i < sprites.data.sprites.Count; i++)
            {
                Sprite sprite = sprites.data.sprites[i];
                if (sprite != null && sprite.name.Equals(val))
                {
                    return sprite;
                }
            }
            return null;
        }
        /// <summary>
        /// 0:最小 1：大窗口 2：null
        /// </summary>
        /// <param name="val"></param>
        public void ChangeBtnState(int val)
        {
            if (val == 0)
            {
                btnBook.Find("CloseSmall").gameObject.SetActive(true);
                btnBook.Find("Close").gameObject.SetActive(false);
                content.gameObject.SetActive(false);
                items.gameObject.SetActive(false);
            }
            else if(val == 1)
            {
                btnBook.Find("CloseSmall").gameObject.SetActive(false);
                btnBook.Find("Close").gameObject.SetActive(true);
                content.gameObject.SetActive(true);
                items.gameObject.SetActive(true);
            }
            else
            {
                // Any value other than 0 or 1 hides both buttons, the content and the items.
                btnBook.Find("CloseSmall").gameObject.SetActive(false);
                btnBook.Find("Close").gameObject.SetActive(false);
                content.gameObject.SetActive(false);
                items.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 计算原点位置
        /// </summary>
        public void CalOriginPos()
        {
            // Screen-space point of Content, reduced to 2D. CalAngle measures against it, so it
            // must be refreshed whenever Content moves on screen.
            originPos = Camera.main.WorldToScreenPoint(content.position);
        }
        /// <summary>
        /// 计算目标位置和原点位置的夹角值，以向右为0度，逆时针计算
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public float CalAngle(Vector2 pos)
        {
            // Vector2.Angle only gives 0 to 180, so points below the origin are mirrored to 360
            // minus that value. A point straight below the centre yields 270, and one straight up
            // yields 90.
            if (pos.y < originPos.y)
            {
                return 360 - Vector2.Angle(angleDir,pos - originPos);
            }else
                return Vector2.Angle(angleDir,pos - originPos);
        }
        /// <summary>
        /// 获得wheel的角度
        /// </summary>
        /// <returns></returns>
        public float GetWheelRotation()
        {
            return content.rotation.eulerAngles.z;
        }
        /// <summary>
        /// 设置wheel的angle
        /// </summary>
        /// <param name="angle"></param>
        public void SetWheelRotation(float angle,bool needPlayAudio = true)
        {
            if (angle < 0)
            {
                angle = 360 + angle;
            }
            content.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
            SetItemsPos();
            // At stop 0 the window is 330..390, so small angles are shifted up by 360 to fall
            // inside it. For example, 20 becomes 380 and stays put, while 35 becomes 395 and steps
            // right.
            if (curAngle == 0 && angle < 180)
            {
                angle += 360;
            }
            // Only one stop is taken per call. The 60-degree window around each 45-degree stop
            // leaves the angle inside the new window after a step. Passing 75 at stop 45 moves to
            // stop 90 with window 60..120, so a small jitter back does not step again.
            if (angle >= rightAngle)
            {
                if (needPlayAudio)
                    PlayWheelSound(true);
                SetCurAngle(curAngle + 45,false);
                // Stepping right refills the slot one past the new stop; for example, stop 90
                // refills slot 3 with one less than the entry of the slot below it.
                ChangeItemSprite(curAngle / 45 + 1, false);
            }
            else if(angle <= leftAngle)
            {
                if (needPlayAudio)
                    PlayWheelSound(false);
                SetCurAngle(curAngle - 45,true);
                if (curAngle / 45 < 4)
                {
                    // Stepping left refills the slot four past the new stop, modulo 8. Stop 0
                    // refills slot 5 and stop 180 refills slot 1, each with one more than the
                    // entry of the slot above it.
                    ChangeItemSprite(curAngle / 45 + 5, true);
                }
                else
                {
                    ChangeItemSprite(curAngle / 45 - 3, true);
                }
            }
        }
        /// <summary>
        /// Cycles the sound suffix through 1 to 4, forward when stepping right and backward when
        /// stepping left. Starting from 0, the first right step plays 1 and the first left step
        /// plays 4.
        /// </summary>
        private void PlayWheelSound(bool isAdd)
        {
            if (isAdd)
            {
                curAudioIndex += 1;
                if (curAudioIndex > 4)
                {
                    curAudioIndex = 1;
                }
            }
            else
            {
                curAudioIndex -= 1;
                if (curAudioIndex < 1)
                {
                    curAudioIndex = 4;
                }
            }
            Singleton<AudioManager>.Instance.PlaySound("sound_wheel_" + curAudioIndex);
        }
        //index表示要改变的物体下标
        private void ChangeItemSprite(int index, bool isAdd)
        {
            // Folds index into 0..7: 8 becomes 0 and negatives add 8. curAngle/45+1 reaches 8 at
            // stop 315.
            if (index >= itemIndexs.Length)
            {
                index = 0;
            }
            else if (index < 0)
            {
                index = itemIndexs.Length + index;
            }
            int newIndex = 0;
            //当前的物体index是顺时针排列
            if (isAdd)
            {
                // The new entry comes from a neighbour slot, not from the slot's old entry. With
                // slots 9,8,7,6,3,2,1,0, refilling slot 3 with isAdd reads slot 4's entry 3 and
                // stores 4.
                int neighbour = index + 1;
                if (neighbour > itemIndexs.Length - 1)
                {
                    neighbour = 0;
                }
                newIndex = itemIndexs[neighbour] + 1;
                if (newIndex >= model.origamiConfig.Length)
                {
                    newIndex = 0;
                }
            }
            //当前物体index是逆时针排列
            else
            {
                // Refilling slot 2 without isAdd reads slot 1's entry 8 and stores 7. Results wrap
                // around the config length in both directions.
                int neighbour = index - 1;
                if (neighbour < 0)
                {
                    neighbour = itemIndexs.Length + neighbour;
                }
                newIndex = itemIndexs[neighbour] - 1;
                if (newIndex < 0)
                {
                    newIndex = model.origamiConfig.Length - 1;
                }
            }
            itemIndexs[index] = newIndex;
            int itemId = model.origamiConfig[newIndex].itemId;
            SetWheelItem(itemData[index], itemId);
        }
        public void SetTreeBackground(int type)
        {
            if (type == 0)
            {
                btnBook.Find("Close/Day").gameObject.SetActive(true);
                btnBook.Find("Close/Night").gameObject.SetActive(false);
            }
            else
            {
                btnBook.Find("Close/Day").gameObject.SetActive(false);
                btnBook.Find("Close/Night").gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// 改变wheel当前角度
        /// </summary>
        /// <param name="val"></param>
        /// <param name="isLeft"></param>
        private void SetCurAngle(int val, bool isLeft = false)
        {
            curAngle = val;
            if (curAngle < 0)
            {
                curAngle = val + 360;
            }
            // Stops 0 and 360 are the same stop; they use 330..390 so the window spans zero
            // without a wrap.
            if (curAngle == 0 || curAngle == 360)
            {
                curAngle = 0;
                leftAngle = 330;
                rightAngle = 390;
            }
            //color离轮子底部最近时，左转时需要特殊处理
            else if(isLeft && curAngle == 30)
            {
                leftAngle = 360;
                rightAngle = 420;
            }
            else
            {
                // Other stops use curAngle ±30. A lower bound below 0 wraps up by 360, and an
                // upper bound past 360 is reduced by 360; for example, stop 315 gives 285..345.
                leftAngle = curAngle - 30;
                rightAngle = curAngle + 30;
                if (leftAngle < 0)
                {
                    leftAngle = 360 + leftAngle;
                }
                if (rightAngle == 0)
                {
                    rightAngle = 360;
                }
                else if (rightAngle > 360)
                {
                    rightAngle = rightAngle - 360;
                }
            }
        }
        /// <summary>
        /// 设置item的位置
        /// </summary>
        private void SetItemsPos()
        {
            for (int i = 0; i < contentPos.Length; i++)
            {
                // Indexed by contentPos, so Items needs at least as many children as Content.
                itemContainers[i].position = contentPos[i].position;
            }
        }
        ///<sumary>
        //获取索引为wheelIndex的物体itemContainer的位置
        //</sumary>
        public Vector3 GetItemContainerPosition(int wheelIndex)
        {
            for (int i = 0; i < itemData.Length; i++)
            {
                // Matches on the WheelItem's wheelIndex, which was set to the slot number at load.
                // Returns Vector3.zero if no slot matches.
                if (itemData[i].script.wheelIndex == wheelIndex)
                {
                    return itemContainers[i].position;
                }
            }
            return Vector3.zero;
        }
        /// <summary>
        /// 设置位置
        /// </summary>
        /// <param name="x"></param>
        public void SetPosition(float x)
        {
            if (wheel != null)
            {
                // y is fixed at 1 and z at the wheel's depth constant. Calls made before loading
                // finishes do nothing.
                wheel.position = new Vector3(x, 1, ZAxisConst.WHEEL);
            }
        }
        /// <summary>
        /// 设置指针可见性
        /// </summary>
        public void SetFingerVisible(bool val)
        {
            finger.gameObject.SetActive(val);
        }
        /// <summary>
        /// 设置指针位置
        /// </summary>
        public void SetFingerPosition(Vector3 pos)
        {
            finger.position = pos;
        }
        /// <summary>
        /// 获取指针位置
        /// </summary>
        public Vector3 GetFingerPosition()
        {
            return finger.position;
        }
        /// <summary>
        /// 设置指针透明度
        /// </summary>
        public void SetFingerAlpha(float a)
        {
            fingerSprite.color = new Color(1, 1, 1, a);
        }
        /// <summary>
        /// 清空wheel
        /// </summary>
        public void ClearWheel()
        {
            if (wheel != null)
            {
                // Nulling wheel after the immediate destroy makes later SetPosition and ClearWheel
                // calls do nothing.
                GameObject.DestroyImmediate(wheel.gameObject);
                wheel = null;
            }
        }
        #endregion
    }
    /// <summary>
    /// Pairs a slot's sprite renderer with its WheelItem script, indexed in step with
    /// itemContainers.
    /// </summary>
    class WheelItemData
    {
        public SpriteRenderer sprite;
        public WheelItem script;
    }
}
