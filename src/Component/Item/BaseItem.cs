/*
 * Drives one draggable scene item whose saved state (index, child indexes, config) lives in an
 * ItemArchiveData that Init must attach first. MouseDown starts a drag with zoom, lift offset and
 * tilt, and MouseDrag follows the pointer. While dragging, the trigger callbacks collect
 * overlapping items, platform check areas and eat areas. MouseUp resolves those overlaps in a
 * fixed order: compose, destroy, put back, return to parent, eat, place on a platform, drop to
 * ground. Any resulting movement is stepped by DropUpdate, which an external per-frame
 * StateLateUpdate call runs while isDrop is set. SetPosition derives depth from the parent
 * relation and repositions children, and coroutines handle shaking, zooming, tilting, burn tint
 * and pooled effects.
 */
using DG.Tweening;
using Game.Core;
using Game.Const;
using Game.Main.Model.Scene;
using Game.Main.View.Scene;
using Game.Manager;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Component.Item
{
    /// <summary>
    /// Base behaviour for every scene item; the empty virtual members (animation, skin, color, Eat,
    /// TurnTo, the drag-back hook) are filled in by subclasses, and the base versions do nothing or
    /// refuse.
    /// </summary>
    public class BaseItem : MonoBehaviour
    {
        /// <summary>
        /// Backing store for the pass-through properties below; it must be assigned by Init before
        /// those properties or most methods are used.
        /// </summary>
        public ItemArchiveData archiveData;
        /// <summary>
        /// Scene-wide index of this item; it is what events carry, what a parent stores in
        /// childIndexs and what relative-item markers are named after.
        /// </summary>
        public int itemIndex
        {
            get
            {
                return this.archiveData.index;
            }
            set
            {
                this.archiveData.index = value;
            }
        }
        public List<int> createIndexs
        {
            get
            {
                return this.archiveData.createIndexs;
            }
            set
            {
                this.archiveData.createIndexs = value;
            }
        }
        /// <summary>
        /// Saved counterpart of childItems; AddChildItem and RemoveChildItem keep the two in step
        /// so the relation can be restored from the archive.
        /// </summary>
        public List<int> childIndexs
        {
            get
            {
                return this.archiveData.childIndexs;
            }
            set
            {
                this.archiveData.childIndexs = value;
            }
        }
        public ItemData data
        {
            get
            {
                return this.archiveData.data;
            }
            set
            {
                this.archiveData.data = value;
            }
        }
        /// <summary>
        /// Created lazily in MouseDown only for soundType 1 and released in OnDestroy.
        /// </summary>
        protected AudioPlayer audioPlayer;
        private Transform blinkEfc;
        public BoxCollider2D coll;
        public Transform model;
        /// <summary>
        /// Live child items; SetPosition moves each of them whenever this item moves.
        /// </summary>
        public List<BaseItem> childItems = new List<BaseItem>();
        public int collItemIndex;
        /// <summary>
        /// Set by AddChildItem, cleared by RemoveChildItem, ReleaseChilds or leaving the parent's
        /// collider during a drag.
        /// </summary>
        public BaseItem parentItem;
        /// <summary>
        /// 1 when attached as the parent's created item (createId match), 0 when placed on it;
        /// MouseDown detaches only relation 0.
        /// </summary>
        public int parentRela;
        /// <summary>
        /// Selects one of four depth rules (0 to 3) in SetPosition.
        /// </summary>
        public byte parentLayer;
        public float placeDist;
        /// <summary>
        /// Parent's scaleX captured at attach time; SetChildPosition compares it with the parent's
        /// current scaleX to decide whether the X offset is mirrored.
        /// </summary>
        public int parentScaleX;
        /// <summary>
        /// Offset from the parent's position, subtracted by SetChildPosition (X is added instead
        /// when the parent has flipped since attaching).
        /// </summary>
        public float parentRelX;
        public float parentRelY;
        /// <summary>
        /// Pointer-to-item offset captured at press; DragMoveUp animates difVal away from these
        /// base values.
        /// </summary>
        public float difValX;
        public float difValY;
        /// <summary>
        /// Counts 0..8 as StartDragMoveUpAnim lifts the grab offset.
        /// </summary>
        public int dragAnimStage;
        /// <summary>
        /// 0 idle, 1 zooming in, 2 zooming out; zoomStage runs 0..6 and feeds the scale formula.
        /// </summary>
        protected int zoomState;
        public int zoomStage;
        protected float zoomScale;
        public Vector2 difVal = Vector2.zero;
        /// <summary>
        /// Magnitude of the drop acceleration; CalMoveSpeed splits it into signed X and Y parts
        /// along the chosen ray direction.
        /// </summary>
        protected float accSpeed = 30f;
        /// <summary>
        /// Overlaps gathered only while isDrag is true; ClearColls empties all three lists whenever
        /// a press or release is resolved.
        /// </summary>
        protected List<ColliderData> itemColls = new List<ColliderData>();
        protected List<Collider2D> platformColls = new List<Collider2D>();
        protected List<Collider2D> eatAreaColls = new List<Collider2D>();
        /// <summary>
        /// Slot 1..20 from GetDragIndex used to stagger the z of the dragged item.
        /// </summary>
        protected int dragIndex;
        /// <summary>
        /// 1 eases straight to moveEndPoint; 0 falls with gravity-like acceleration and bounces; 2
        /// is the same fall with a larger bounce, chosen when fatNum is negative.
        /// </summary>
        protected byte moveType;
        /// <summary>
        /// True in the falling phase of DropUpdate, false while rising after a bounce.
        /// </summary>
        protected bool isDown;
        protected bool needJump;
        protected float startMoveX;
        protected float startMoveY;
        /// <summary>
        /// Upward starting speed of the current bounce.
        /// </summary>
        protected float moveYInitV;
        /// <summary>
        /// Seconds since the current fall or rise phase began; DropUpdate's position formulas are
        /// functions of it.
        /// </summary>
        protected float moveTime;
        protected float accSpeedX;
        protected float accSpeedY;
        protected bool isArriveX;
        protected bool isArriveY;
        protected float newX;
        protected float newY;
        /// <summary>
        /// Landing point from the last successful ray hit, or the parent's position when returning
        /// to it.
        /// </summary>
        public Vector2 moveEndPoint;
        /// <summary>
        /// Shared by all items so simultaneous drags get different slots.
        /// </summary>
        public static int curDragIndex = 0;
        public bool isDrag;
        /// <summary>
        /// While true, StateLateUpdate calls DropUpdate every frame; DropUpdate clears it when the
        /// move ends.
        /// </summary>
        public bool isDrop;
        /// <summary>
        /// Delayed child creation scheduled by CreateChild and fired from StateLateUpdate.
        /// </summary>
        protected bool isWaitCreateChild;
        protected float waitCreateChildTime;
        /// <summary>
        /// Ray directions tried in this order by CheckPlace and DropDown; the first direction with
        /// a qualifying hit wins. With onlyCheckDown only the five entries whose y is -2 are used:
        /// (0,-2), (-1,-2), (2,-2), (-2,-2), (1,-2). Every entry has a nonzero component, which
        /// CalMoveSpeed relies on when normalising.
        /// </summary>
        private Vector2[] dirs = new Vector2[] { new Vector2(0, -2),
                                                 new Vector2(0, 2),
                                                 new Vector2(-1, -2),
                                                 new Vector2(-2, -1),
                                                 new Vector2(2, 1),
                                                 new Vector2(1, 2),
                                                 new Vector2(-2, 1),
                                                 new Vector2(-1, 2),
                                                 new Vector2(2, -2),
                                                 new Vector2(-2, -2),
                                                 new Vector2(2, 2),
                                                 new Vector2(-2, 2),
                                                 new Vector2(1, -2),
                                                 new Vector2(2, -1),
                                                 new Vector2(2, 0),
                                                 new Vector2(-2, 0)
                                               };
        /// <summary>
        /// Angle the tilt coroutines rotate toward, set by DragAngleAnim before either starts.
        /// </summary>
        private int targetAngle = 0;
        /// <summary>
        /// Shake state: shakeAngle is the next turning point, curAngle the current tilt, shakeStage
        /// counts completed downward swings.
        /// </summary>
        protected bool isShake;
        private float shakeAngle;
        private float curAngle;
        private int shakeStage;
        /// <summary>
        /// Index of the item whose InitRelativeItemsPosition claimed this one.
        /// </summary>
        public int relaParentItemIndex = 0;
        /// <summary>
        /// Relative items are gathered once, on the first shake, into marker transforms under
        /// relaTrans.
        /// </summary>
        private bool isInitRelaItems = false;
        private Transform relaTrans;
        private List<RelativeItemData> relaItems;
        protected ColliderData tempCollData;
        private bool isCheckParent;
        /// <summary>
        /// Forces the box collider to be a trigger so overlaps arrive through
        /// OnTriggerEnter2D/Exit2D rather than as physical contacts.
        /// </summary>
        public void InitItem()
        {
            this.coll = this.GetComponent<BoxCollider2D>();
            if (this.coll != null)
            {
                this.coll.isTrigger = true;
            }
        }
        /// <summary>
        /// Must run before any other use, since nearly every member reads data through archiveData.
        /// </summary>
        public virtual void Init(ItemArchiveData archiveData)
        {
            this.archiveData = archiveData;
            this.model = this.transform.Find("Model");
            // An item that accepts placed items needs a "Platform" node under "Model" acting as
            // the check area, with each child of it being a landing surface. MouseUp relies on
            // this shape: it walks from a check-area collider two parents up to reach the owning
            // BaseItem, and casts rays on the PLATFORM layer that must hit a child of that node.
            if ((this.data.placeTypes != null && this.data.placeTypes.Length > 0) || (this.data.placeIds != null && this.data.placeIds.Length > 0))
            {
                Transform platform = this.model.Find("Platform");
                if (platform != null)
                {
                    platform.gameObject.layer = LayerConst.PLATFORM_CHECK_AREA;
                    int childNum = platform.childCount;
                    if (childNum > 0)
                    {
                        for (int i = 0; i < childNum; i++)
                        {
                            Transform child = platform.GetChild(i);
                            child.gameObject.layer = LayerConst.PLATFORM;
                        }
                    }
                    else
                    {
                        // Logs an error naming the item id when the Platform node has no children.
                        Trace.LogError("物件 " + this.data.id + " 没有配置平台区域");
                    }
                }
                else
                {
                    // Logs an error naming the item id when the Platform node itself is absent.
                    Trace.LogError("物件 " + this.data.id + " 没有配置平台检测区域");
                }
            }
            // Collider setup runs after the layers are assigned, whether or not the item accepts
            // placed items.
            this.InitItem();
        }
        protected float burnTickTime;
        /// <summary>
        /// Called externally once per frame. It counts down a scheduled child creation, then has
        /// Scene create the child on the item's current layer. It then advances any drop movement.
        /// </summary>
        public virtual void StateLateUpdate()
        {
            if (this.isWaitCreateChild)
            {
                this.waitCreateChildTime -= Time.deltaTime;
                if (this.waitCreateChildTime <= 0)
                {
                    this.isWaitCreateChild = false;
                    Scene.Instance.CreateChild(this, this.archiveData.layer);
                }
            }
            if (this.isDrop)
            {
                this.DropUpdate();
            }
        }
        public virtual void StateUpdate()
        {
        }
        /// <summary>
        /// Links item as a child of this one and sets its depth rule from config. A createId match
        /// makes it this item's created child (relation 1, createLayer, near-zero placeDist) and
        /// snaps it to this item's position. Otherwise placeTypes is searched by type, and placeIds
        /// by id only when placeTypes is null. A match uses placeLayer and positions it by its
        /// offsets unless needSetPos is false. With neither list, the parent link is undone and an
        /// error logged.
        /// </summary>
        public virtual void AddChildItem(BaseItem item, float x, float y, bool needSetPos = true)
        {
            if (item == null)
            {
                return;
            }
            // Guard keeps childItems and childIndexs free of duplicates when an item is re-added.
            if (!this.childItems.Contains(item))
            {
                this.childItems.Add(item);
                if (!this.childIndexs.Contains(item.itemIndex))
                {
                    this.childIndexs.Add(item.itemIndex);
                }
            }
            // Parent fields are written before branching because SetPosition and SetChildPosition
            // read them.
            item.parentItem = this;
            item.parentScaleX = this.archiveData.scaleX;
            item.parentRelX = x;
            item.parentRelY = y;
            if (this.data.createId == item.data.id)
            {
                item.parentLayer = this.data.createLayer;
                item.placeDist = 0.0001f;
                item.parentRela = 1;
                if (needSetPos)
                {
                    // The z argument is ignored here because, with parentItem set, SetPosition
                    // derives z from the parent relation.
                    item.SetPosition(this.transform.position.x, this.transform.position.y, 0);
                }
            }
            else if (this.data.placeTypes != null)
            {
                // The placed relation is recorded even if no entry below matches; in that case the
                // layer and distance keep their previous values.
                item.parentRela = 0;
                for (int i = 0; i < this.data.placeTypes.Length; i++)
                {
                    if (this.data.placeTypes[i] == item.data.type)
                    {
                        item.parentLayer = this.data.placeLayer;
                        item.placeDist = this.data.placeDist;
                        if (needSetPos)
                        {
                            this.SetChildPosition(item, this.transform.position.x, this.transform.position.y);
                        }
                        return;
                    }
                }
            }
            else if (this.data.placeIds != null)
            {
                for (int i = 0; i < this.data.placeIds.Length; i++)
                {
                    if (this.data.placeIds[i] == item.data.id)
                    {
                        item.parentLayer = this.data.placeLayer;
                        item.placeDist = 0.0001f;
                        if (needSetPos)
                        {
                            this.SetChildPosition(item, this.transform.position.x, this.transform.position.y);
                        }
                        return;
                    }
                }
            }
            else
            {
                // Neither placement list is configured, so the child is unlinked and an error
                // naming its id is logged.
                item.parentItem = null;
                Trace.LogError("添加了错误的子对象 " + item.data.id);
            }
        }
        /// <summary>
        /// Unlinks every child and starts each one dropping from this item's position via DropDown.
        /// Afterwards childItems is null and childIndexs is empty.
        /// </summary>
        public void ReleaseChilds()
        {
            for (int i = 0; i < this.childItems.Count; i++)
            {
                this.childItems[i].parentItem = null;
                this.childItems[i].DropDown(this.transform.position);
            }
            this.childItems = null;
            this.childIndexs.Clear();
        }
        /// <summary>
        /// Unlinks one child from both lists; an item that is not a child is simply not found.
        /// </summary>
        public void RemoveChildItem(BaseItem item)
        {
            if (item == null)
            {
                return;
            }
            item.parentItem = null;
            this.childItems.Remove(item);
            this.childIndexs.Remove(item.itemIndex);
        }
        /// <summary>
        /// Only items with a configured lift offset animate it; the coroutine is restarted so a
        /// repeated press begins again from stage 0.
        /// </summary>
        public void DragMoveUp()
        {
            if (this.data.dragX > 0f || this.data.dragY > 0)
            {
                this.StopCoroutine("StartDragMoveUpAnim");
                this.StartCoroutine("StartDragMoveUpAnim");
            }
        }
        public void ResetAngle()
        {
            this.SetRotation(new Vector3(0, 0, this.CalAngle()));
        }
        /// <summary>
        /// Resting angle: when the parent's id appears in parentAngleIds, the angle at the same
        /// position in parentAngles is used, otherwise normalAngle. For example, ids {12, 40} with
        /// angles {15, -30} under parent 40 give -30.
        /// </summary>
        private int CalAngle()
        {
            if (this.parentItem == null)
            {
                return this.data.normalAngle;
            }
            else
            {
                if (this.data.parentAngleIds == null)
                {
                    return this.data.normalAngle;
                }
                for (int i = 0; i < this.data.parentAngleIds.Length; i++)
                {
                    if (this.parentItem.data.id == this.data.parentAngleIds[i])
                    {
                        return this.data.parentAngles[i];
                    }
                }
            }
            return this.data.normalAngle;
        }
        /// <summary>
        /// Tilts to dragAngle when picked up (isBack false) or back to the resting angle from
        /// CalAngle (isBack true). Both tilt coroutines are stopped first so they never fight over
        /// the rotation, and nothing starts when the angle already matches.
        /// </summary>
        public void DragAngleAnim(bool isBack)
        {
            targetAngle = 0;
            if (isBack)
            {
                targetAngle = this.CalAngle();
            }
            else
            {
                targetAngle = this.data.dragAngle;
            }
            // Euler z comes back in the 0..360 range, which the coroutines' wrap-around adjustment
            // assumes.
            float angle = this.GetRotation().eulerAngles.z;
            if (angle != targetAngle)
            {
                this.StopCoroutine("StartDragAngleAnim");
                this.StopCoroutine("StartDragAngleBackAnim");
                if (isBack == false)
                {
                    this.StartCoroutine("StartDragAngleAnim");
                }
                else
                {
                    this.StartCoroutine("StartDragAngleBackAnim");
                }
            }
        }
        /// <summary>
        /// Raises the grab offset linearly over 8 physics steps, so the item ends up at its press
        /// offset plus (dragX, dragY). For example, with dragX 0.4, stage 3 adds 0.4 * 3/8 = 0.15.
        /// </summary>
        IEnumerator StartDragMoveUpAnim()
        {
            dragAnimStage = 0;
            int stageSum = 8;
            while (dragAnimStage < stageSum)
            {
                dragAnimStage++;
                this.difVal.x = this.difValX + this.data.dragX * ((float)dragAnimStage / stageSum);
                this.difVal.y = this.difValY + this.data.dragY * ((float)dragAnimStage / stageSum);
                yield return new WaitForFixedUpdate();
            }
        }
        /// <summary>
        /// Rotates to targetAngle in 0.2 seconds at constant speed. With dragAngleDir true the
        /// angle always decreases, so a target above the current angle is reached by adding 360
        /// first. For example, 10 to 30 becomes 370 to 30 at -1700 degrees per second. With
        /// dragAngleDir false it always increases, via subtracting 360. The loop ends by clamping
        /// once the target is passed.
        /// </summary>
        IEnumerator StartDragAngleAnim()
        {
            float angle = this.GetRotation().eulerAngles.z;
            bool isComplete = false;
            float step = 0;
            if (data.dragAngleDir == true)
            {
                if (angle < targetAngle)
                {
                    angle += 360f;
                }
                step = (this.targetAngle - angle) / 0.2f;
            }
            else
            {
                if (angle > targetAngle)
                {
                    angle -= 360f;
                }
                step = (this.targetAngle - angle) / 0.2f;
            }
            while (isComplete == false)
            {
                angle += step * Time.deltaTime;
                if (data.dragAngleDir == true)
                {
                    if (angle <= targetAngle)
                    {
                        angle = targetAngle;
                        isComplete = true;
                    }
                }
                else
                {
                    if (angle >= targetAngle)
                    {
                        angle = targetAngle;
                        isComplete = true;
                    }
                }
                this.SetRotation(new Vector3(0, 0, angle));
                yield return new WaitForEndOfFrame();
            }
        }
        /// <summary>
        /// Mirror of StartDragAngleAnim with the direction reversed, so returning retraces the
        /// pick-up tilt; it fires OnDragAngleBackAnimComplete on the frame the target is reached.
        /// </summary>
        IEnumerator StartDragAngleBackAnim()
        {
            float angle = this.GetRotation().eulerAngles.z;
            float step = 0;
            if (data.dragAngleDir == false)
            {
                if (angle < targetAngle)
                {
                    angle += 360f;
                }
                step = (this.targetAngle - angle) / 0.2f;
            }
            else
            {
                if (angle > targetAngle)
                {
                    angle -= 360f;
                }
                step = (this.targetAngle - angle) / 0.2f;
            }
            bool isComplete = false;
            while (isComplete == false)
            {
                angle += step * Time.deltaTime;
                if (data.dragAngleDir == false)
                {
                    if (angle <= targetAngle)
                    {
                        angle = targetAngle;
                        isComplete = true;
                        this.OnDragAngleBackAnimComplete();
                    }
                }
                else
                {
                    if (angle >= targetAngle)
                    {
                        angle = targetAngle;
                        isComplete = true;
                        this.OnDragAngleBackAnimComplete();
                    }
                }
                this.SetRotation(new Vector3(0, 0, angle));
                yield return new WaitForEndOfFrame();
            }
        }
        protected virtual void OnDragAngleBackAnimComplete()
        {
        }
        /// <summary>
        /// Enlarges the item while held; items with children never zoom. An item already fully
        /// zoomed (idle at stage 6) is left alone; otherwise the stage restarts at 0.
        /// </summary>
        public void ZoomIn()
        {
            if (this.childItems.Count > 0)
            {
                return;
            }
            if (zoomState != 1)
            {
                if (zoomState == 0 && zoomStage == 6)
                {
                    return;
                }
                zoomState = 1;
                zoomStage = 0;
                this.StopCoroutine("StartZoomInAnim");
                this.StartCoroutine("StartZoomInAnim");
            }
        }
        /// <summary>
        /// Zooms back from whatever stage was reached; switching zoomState to 2 also ends a running
        /// zoom-in loop, whose condition requires state 1.
        /// </summary>
        public void ZoomOut()
        {
            if (zoomState != 2)
            {
                if (zoomState == 0 && zoomStage == 0)
                {
                    return;
                }
                zoomState = 2;
                this.StopCoroutine("StartZoomOutAnim");
                this.StartCoroutine("StartZoomOutAnim");
            }
        }
        /// <summary>
        /// Each physics step adds one stage, with scale = data.scale * (1 + clickScale * stage).
        /// For example, scale 1 and clickScale 0.05 reach 1.3 at stage 6, where the state returns
        /// to idle.
        /// </summary>
        IEnumerator StartZoomInAnim()
        {
            while (this.transform != null && zoomState == 1 && zoomStage < 6)
            {
                zoomStage++;
                if (zoomStage >= 6)
                {
                    zoomStage = 6;
                    zoomState = 0;
                }
                this.zoomScale = this.data.scale * (1f + this.data.clickScale * this.zoomStage);
                this.SetScale(new Vector3(zoomScale, zoomScale, zoomScale));
                yield return new WaitForFixedUpdate();
            }
        }
        IEnumerator StartZoomOutAnim()
        {
            while (this.transform != null && zoomState == 2 && zoomStage > 0)
            {
                zoomStage--;
                if (zoomStage <= 0)
                {
                    zoomStage = 0;
                    zoomState = 0;
                }
                this.zoomScale = this.data.scale * (1f + this.data.clickScale * this.zoomStage);
                this.SetScale(new Vector3(zoomScale, zoomScale, zoomScale));
                yield return new WaitForFixedUpdate();
            }
        }
        /// <summary>
        /// Returns every hit within 10 units along dir on the single layer index given, turned into
        /// a bit mask; CheckPlace and DropDown take only the first hit with a collider.
        /// </summary>
        public virtual RaycastHit2D[] CheckGround(Vector2 dir, Vector3 pos, int layer)
        {
            return Physics2D.RaycastAll(pos, dir, 10f, 1 << layer);
        }
        public virtual void PlayAnimation(string animName)
        {
        }
        public virtual void PlayAnimation(string animName, bool isLoop)
        {
        }
        public virtual void SetSkin(string skinName)
        {
        }
        /// <summary>
        /// Starts a decaying wobble of the given amplitude; a request made while already shaking is
        /// ignored.
        /// </summary>
        public void Shake(int angle)
        {
            if (this.isShake)
            {
                return;
            }
            this.shakeAngle = angle;
            this.shakeStage = 0;
            this.curAngle = 0;
            this.isShake = true;
            this.StopCoroutine("StartShake");
            this.StartCoroutine("StartShake");
        }
        /// <summary>
        /// Swings toward shakeAngle at 5 * shakeAngle degrees per second. At each turning point the
        /// target flips sign and shrinks to 80%, and each completed downward swing raises
        /// shakeStage. For an angle of 10 the targets are 10, -8, 6.4, -5.12, 4.096, -3.28, and the
        /// shake stops while heading toward -3.28 once the tilt is within 0.05 of zero. Rotation is
        /// then reset to 0, and relative items are moved after every step.
        /// </summary>
        IEnumerator StartShake()
        {
            this.InitRelativeItems();
            while (this.isShake && this.transform != null)
            {
                if (this.curAngle < this.shakeAngle)
                {
                    this.curAngle += Time.deltaTime * this.shakeAngle * 5f;
                    if (this.curAngle >= this.shakeAngle)
                    {
                        this.curAngle = this.shakeAngle;
                        this.shakeAngle = -this.shakeAngle * 0.8f;
                    }
                    this.SetRotation(new Vector3(0, 0, this.curAngle));
                    this.UpdateRelativeItemsPos();
                }
                else if (this.curAngle >= this.shakeAngle)
                {
                    this.curAngle += Time.deltaTime * this.shakeAngle * 5f;
                    if (this.curAngle <= this.shakeAngle)
                    {
                        this.curAngle = this.shakeAngle;
                        this.shakeAngle = -this.shakeAngle * 0.8f;
                        this.shakeStage++;
                    }
                    this.SetRotation(new Vector3(0, 0, this.curAngle));
                    this.UpdateRelativeItemsPos();
                }
                if (this.shakeStage == 2 && this.shakeAngle < 0 && Mathf.Abs(this.curAngle) < 0.05f)
                {
                    this.isShake = false;
                    this.SetRotation(new Vector3(0, 0, 0));
                    this.UpdateRelativeItemsPos();
                }
                yield return new WaitForEndOfFrame();
            }
        }
        /// <summary>
        /// relativeIds and relativePoss are parallel arrays: every scene item with relativeIds[i]
        /// gets the z of this item minus relativePoss[i] and records this item as its relative
        /// parent.
        /// </summary>
        public void InitRelativeItemsPosition()
        {
            if (this.data.relativeIds != null && this.data.relativePoss != null)
            {
                for (int i = 0; i < this.data.relativeIds.Length; i++)
                {
                    List<BaseItem> items = Scene.Instance.GetItemById(this.data.relativeIds[i]);
                    for (int j = 0; j < items.Count; j++)
                    {
                        items[j].SetPosition(items[j].transform.position.x, items[j].transform.position.y, this.transform.position.z - this.data.relativePoss[i], false);
                        items[j].relaParentItemIndex = this.itemIndex;
                    }
                }
            }
        }
        /// <summary>
        /// Builds, once, a "Childs" holder under this transform with one empty marker per relative
        /// item at that item's current position. Rotating this item then carries the markers along.
        /// The flag is set before the empty check, so an item with no relative ids never rebuilds.
        /// </summary>
        void InitRelativeItems()
        {
            if (this.isInitRelaItems == false)
            {
                this.isInitRelaItems = true;
                if (this.data.relativeIds == null || this.data.relativeIds.Length <= 0)
                {
                    return;
                }
                this.relaTrans = new GameObject().transform;
                relaTrans.SetParent(this.transform);
                this.relaTrans.name = "Childs";
                this.relaItems = new List<RelativeItemData>();
                for (int i = 0; i < this.data.relativeIds.Length; i++)
                {
                    List<BaseItem> items = Scene.Instance.GetItemById(this.data.relativeIds[i]);
                    for (int j = 0; j < items.Count; j++)
                    {
                        Transform relaItemTrans = new GameObject().transform;
                        relaItemTrans.SetParent(this.relaTrans);
                        relaItemTrans.name = items[j].itemIndex.ToString();
                        relaItemTrans.position = items[j].transform.position;
                        RelativeItemData relaItemData = new RelativeItemData();
                        relaItemData.item = items[j];
                        relaItemData.itemPos = relaItemTrans;
                        this.relaItems.Add(relaItemData);
                    }
                }
            }
        }
        /// <summary>
        /// Copies each marker's world x and y onto its item while keeping the item's own z, so
        /// relative items follow the shake rotation.
        /// </summary>
        void UpdateRelativeItemsPos()
        {
            if (this.relaItems != null)
            {
                for (int i = 0; i < this.relaItems.Count; i++)
                {
                    RelativeItemData relaItem = this.relaItems[i];
                    relaItem.item.SetPosition(relaItem.itemPos.position.x, relaItem.itemPos.position.y, relaItem.item.transform.position.z, false);
                }
            }
        }
        /// <summary>
        /// Records overlaps only during a drag. Other items become ColliderData entries, reported
        /// to the map and checked against drag events. Check-area and eat-area colliders go to
        /// their own lists for MouseUp.
        /// </summary>
        protected virtual void OnTriggerEnter2D(Collider2D collision)
        {
            if (this.isDrag)
            {
                tempCollData = null;
                if (collision.gameObject.layer == LayerConst.ITEM)
                {
                    tempCollData = new ColliderData(collision, collision.gameObject.GetComponent<BaseItem>());
                    this.itemColls.Add(tempCollData);
                    Scene.Instance.GetMap().CheckCollision(this.itemIndex, tempCollData.item.itemIndex);
                    if (this.data.dragEvts != null)
                    {
                        this.CheckDragEvt(tempCollData.item);
                    }
                }
                else if (collision.gameObject.layer == LayerConst.PLATFORM_CHECK_AREA)
                {
                    this.platformColls.Add(collision);
                }
                else if (collision.gameObject.layer == LayerConst.EAT_AREA)
                {
                    this.eatAreaColls.Add(collision);
                }
            }
        }
        /// <summary>
        /// When an overlapping item leaves, its entry is dropped. If drag events are configured and
        /// any remaining overlap still matches one, the method returns before the parent check. If
        /// the item left was the parent, this item is unlinked and, when its layer differs from the
        /// configured layer, reset and reparented by Scene.
        /// </summary>
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (this.isDrag)
            {
                if (collision.gameObject.layer == LayerConst.ITEM)
                {
                    BaseItem removeItem = this.RemoveItemColl(collision);
                    if (this.data.dragEvts != null)
                    {
                        for (int i = 0; i < this.itemColls.Count; i++)
                        {
                            if (this.CheckDragEvt(this.itemColls[i].item))
                            {
                                return;
                            }
                        }
                    }
                    if (this.parentItem != null && removeItem != null && removeItem == parentItem)
                    {
                        this.parentItem.RemoveChildItem(this);
                        this.parentItem = null;
                        if (this.archiveData.layer != this.data.layer)
                        {
                            this.archiveData.layer = this.data.layer;
                            Scene.Instance.SetItemParent(this);
                        }
                    }
                }
                else if (collision.gameObject.layer == LayerConst.PLATFORM_CHECK_AREA)
                {
                    this.platformColls.Remove(collision);
                }
                else if (collision.gameObject.layer == LayerConst.EAT_AREA)
                {
                    this.eatAreaColls.Remove(collision);
                }
            }
        }
        /// <summary>
        /// Plays param_3 looping for the first DRAG_EVT_ANIM event whose param_2 id list contains
        /// the other item's id, and returns true on a match; MouseUp restores data.anim on release.
        /// </summary>
        bool CheckDragEvt(BaseItem collItem)
        {
            for (int i = 0; i < this.data.dragEvts.Count; i++)
            {
                EventData eventData = this.data.dragEvts[i];
                if (eventData.subType == GameConst.DRAG_EVT_ANIM)
                {
                    for (int j = 0; j < eventData.param_2.Length; j++)
                    {
                        if (collItem.data.id == eventData.param_2[j])
                        {
                            this.PlayAnimation(eventData.param_3, true);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public virtual void SetModelVisible(bool val)
        {
            if (this.model != null)
            {
                this.model.gameObject.SetActive(val);
            }
        }
        public virtual void ResetColor()
        {
        }
        /// <summary>
        /// Converts to Color32 and forwards to the overload that subclasses implement.
        /// </summary>
        public virtual void SetColor(Color val)
        {
            SetColor((Color32)val);
        }
        /// <summary>
        /// A negative scaleX in the archive marks a mirrored item, so the X scale is negated here;
        /// zoom goes through this path so mirrored items stay mirrored.
        /// </summary>
        public virtual void SetScale(Vector3 val)
        {
            if (this.archiveData.scaleX >= 0)
            {
                this.transform.localScale = val;
            }
            else
            {
                this.transform.localScale = new Vector3(-val.x, val.y, val.z);
            }
        }
        public virtual void SetModelScale(Vector3 val)
        {
            if (this.model != null)
            {
                this.model.localScale = val;
            }
        }
        public virtual Quaternion GetRotation()
        {
            return this.transform.rotation;
        }
        public virtual void SetRotation(Vector3 val)
        {
            this.transform.rotation = Quaternion.Euler(val.x, val.y, val.z);
        }
        public virtual string GetAnimationName()
        {
            return string.Empty;
        }
        /// <summary>
        /// Steps the current drop once per call and returns true only on the call where it
        /// finishes. moveType 1 eases 20% of the remaining distance per call: 1.0 away becomes 0.8,
        /// then 0.64. It snaps once both axes are within 0.02. Other types fall with constant
        /// acceleration from startMove, clamped at moveEndPoint, then bounce while the last fall
        /// exceeded 0.2 units.
        /// </summary>
        public bool DropUpdate()
        {
            this.moveTime += Time.deltaTime;
            if (this.moveType == 1)
            {
                if (Mathf.Abs(moveEndPoint.x - this.transform.position.x) > 0.02f || Mathf.Abs(moveEndPoint.y - this.transform.position.y) > 0.02f)
                {
                    this.SetPosition(Mathf.Lerp(this.transform.position.x, this.moveEndPoint.x, 0.2f), Mathf.Lerp(this.transform.position.y, this.moveEndPoint.y, 0.2f), this.transform.position.z);
                    return false;
                }
                else
                {
                    this.SetPosition(this.moveEndPoint.x, this.moveEndPoint.y, this.transform.position.z);
                    this.isDrop = false;
                    return true;
                }
            }
            else
            {
                if (isDown)
                {
                    isArriveY = false;
                    if (accSpeedX == 0f)
                    {
                        newX = this.transform.position.x;
                        isArriveX = true;
                    }
                    else
                    {
                        isArriveX = false;
                        // Position under constant acceleration from rest, x = x0 + a t^2 / 2; the
                        // clamp below works for either direction because the sign of accSpeedX
                        // matches the side of the target.
                        newX = startMoveX + 0.5f * accSpeedX * moveTime * moveTime;
                        if (startMoveX >= moveEndPoint.x)
                        {
                            if (newX <= moveEndPoint.x)
                            {
                                newX = moveEndPoint.x;
                                isArriveX = true;
                            }
                        }
                        else
                        {
                            if (newX >= moveEndPoint.x)
                            {
                                newX = moveEndPoint.x;
                                isArriveX = true;
                            }
                        }
                    }
                    if (accSpeedY == 0f)
                    {
                        isArriveY = true;
                        newY = this.transform.position.y;
                    }
                    else
                    {
                        isArriveY = false;
                        newY = startMoveY + 0.5f * accSpeedY * moveTime * moveTime;
                        if (startMoveY >= moveEndPoint.y)
                        {
                            if (newY <= moveEndPoint.y)
                            {
                                newY = moveEndPoint.y;
                                isArriveY = true;
                            }
                        }
                        else
                        {
                            if (newY >= moveEndPoint.y)
                            {
                                newY = moveEndPoint.y;
                                isArriveY = true;
                            }
                        }
                    }
                    // Depth is set from the landing point's y, so items resting lower get a
                    // smaller z.
                    this.SetPosition(newX, newY, moveEndPoint.y);
                    if (isArriveX && isArriveY)
                    {
                        // Ignoring frame stepping: with accSpeedY -30, a 0.5 s fall covers 3.75
                        // units, and the bounce starts at 30 * 0.5 * 0.3 = 4.5 and peaks 0.34 up.
                        // The 0.34 fall then gives 1.35, raised to the minimum 2, which peaks 0.07
                        // up. That last fall is under 0.2, so the move ends.
                        if (this.startMoveY - newY > 0.2f)
                        {
                            this.isDown = false;
                            this.accSpeedY = Mathf.Abs(this.accSpeedY);
                            if (moveType == 2)
                            {
                                moveYInitV = accSpeedY * moveTime * 0.6f;
                            }
                            else
                            {
                                moveYInitV = accSpeedY * moveTime * 0.3f;
                                if (moveYInitV < 2)
                                {
                                    moveYInitV = 2;
                                }
                            }
                            this.moveTime = 0f;
                            // Horizontal motion stops after the first landing; the rising phase
                            // keeps the landed x in newX.
                            accSpeedX = 0;
                            return false;
                        }
                        else
                        {
                            this.isDrop = false;
                            return true;
                        }
                    }
                }
                else
                {
                    isArriveY = false;
                    if (accSpeedY == 0f)
                    {
                        isArriveY = true;
                        newY = moveEndPoint.y;
                    }
                    else
                    {
                        isArriveY = false;
                        // Rising phase measured from the landing height: y = endY + v0 t - a t^2 /
                        // 2, with the apex where the speed v0 - a t reaches zero. There the fall
                        // restarts from the apex with the acceleration negated.
                        this.newY = this.moveEndPoint.y + this.moveYInitV * this.moveTime - 0.5f * accSpeedY * this.moveTime * this.moveTime;
                        if (moveYInitV - moveTime * accSpeedY <= 0)
                        {
                            isArriveY = true;
                        }
                        this.SetPosition(newX, newY, moveEndPoint.y);
                        if (isArriveY)
                        {
                            this.startMoveY = newY;
                            this.isDown = true;
                            this.accSpeedY = -this.accSpeedY;
                            this.moveTime = 0f;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Resolves a release and returns true when a movement toward a landing point or parent was
        /// started, false when the item composed, was destroyed or eaten, or found nowhere to go.
        /// The checks run in priority order, and each success clears the overlap lists and returns.
        /// </summary>
        public virtual bool MouseUp()
        {
            this.isDrag = false;
            this.ZoomOut();
            // Composition: for the first overlapping item whose id is id1 of a recipe for this
            // item, that item is removed and this item is changed into id3.
            List<ComposeData> composes = SceneModel.Instance.GetComposeData(this.data.id);
            for (int j = 0; j < itemColls.Count; j++)
            {
                BaseItem item = itemColls[j].item;
                for (int i = 0; i < composes.Count; i++)
                {
                    if (composes[i].id1 == item.data.id)
                    {
                        GlobalEventSystem.Fire(new BaseEvent("game.remove_item", item.itemIndex));
                        GlobalEventSystem.Fire(new BaseEvent("game.change_item", new object[] { this.itemIndex, composes[i].id3 }));
                        this.ClearColls();
                        return false;
                    }
                }
            }
            // Destruction: an overlapping item whose destroyTypes contains this type, or -1 for
            // any type, consumes this item with a jump-and-shrink animation.
            for (int j = 0; j < this.itemColls.Count; j++)
            {
                BaseItem item = this.itemColls[j].item;
                if (item.data.destroyTypes != null)
                {
                    for (int i = 0; i < item.data.destroyTypes.Length; i++)
                    {
                        int dType = item.data.destroyTypes[i];
                        if (dType == -1 || dType == this.data.type)
                        {
                            this.PlayDestroyAnim(item.transform.position);
                            this.ClearColls();
                            AudioManager.Instance.PlaySound("sound_drag", 0);
                            return false;
                        }
                    }
                }
            }
            // A put-back item rejoins an overlapping item that creates its id, as a created child,
            // without moving yet; the parent branch below then eases it back onto that item.
            if (this.data.putback)
            {
                for (int j = 0; j < this.itemColls.Count; j++)
                {
                    BaseItem item = this.itemColls[j].item;
                    if (item.data.createId == this.data.id)
                    {
                        item.AddChildItem(this, 0, 0, false);
                        if (data.type == ItemTypeConst.BONE)
                        {
                            Scene.Instance.CheckBonePutBack();
                        }
                        break;
                    }
                }
            }
            if (this.data.dragEvts != null)
            {
                this.PlayAnimation(data.anim, true);
            }
            if (this.data.canDrag)
            {
                this.DragAngleAnim(true);
                if (this.parentItem != null)
                {
                    // An item still attached, whether kept or just put back, eases straight back
                    // to its parent's position instead of searching for a landing spot.
                    this.moveEndPoint = this.parentItem.transform.position;
                    this.moveTime = 0;
                    this.moveType = 1;
                    this.isDrop = true;
                    this.ClearColls();
                    return true;
                }
                // Walks eat areas from the end so removing a destroyed collider does not shift
                // entries not yet visited. The eating item is two parents above the area, must not
                // itself be dragged, must list this type in eatTypes and must accept through Eat.
                for (int i = this.eatAreaColls.Count - 1; i >= 0; i--)
                {
                    Collider2D coll = this.eatAreaColls[i];
                    if (coll != null)
                    {
                        BaseItem eatItem = coll.transform.parent.parent.GetComponent<BaseItem>();
                        if (eatItem.data.eatTypes != null && eatItem.isDrag == false)
                        {
                            for (int j = 0; j < eatItem.data.eatTypes.Length; j++)
                            {
                                if (eatItem.data.eatTypes[j] == this.data.type)
                                {
                                    if (eatItem.Eat() == true)
                                    {
                                        GlobalEventSystem.Fire(new BaseEvent("game.remove_item", itemIndex));
                                        this.ClearColls();
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        eatAreaColls.RemoveAt(i);
                    }
                }
                // Platforms are tried by type, then by id. CheckPlace must find a downward ray hit
                // on a surface under that same check area, which also sets moveEndPoint and the
                // drop motion before the offsets are taken. For example, a platform at x 5 and a
                // landing at 3.5 give parentRelX 1.5, and SetChildPosition later returns 5 - 1.5 =
                // 3.5.
                for (int i = 0; i < platformColls.Count; i++)
                {
                    Collider2D platformColl = platformColls[i];
                    if (platformColl != null && platformColl.gameObject != null)
                    {
                        BaseItem platformItem = platformColl.transform.parent.parent.GetComponent<BaseItem>();
                        if (platformItem.data.placeTypes != null)
                        {
                            for (int j = 0; j < platformItem.data.placeTypes.Length; j++)
                            {
                                if (platformItem.isDrag == false && platformItem.data.placeTypes[j] == this.data.type && this.CheckPlace(LayerConst.PLATFORM, platformColl.transform, true))
                                {
                                    platformItem.AddChildItem(this, platformItem.transform.position.x - moveEndPoint.x, platformItem.transform.position.y - moveEndPoint.y, false);
                                    this.isDrop = true;
                                    this.ClearColls();
                                    return true;
                                }
                            }
                        }
                        if (platformItem.data.placeIds != null)
                        {
                            for (int j = 0; j < platformItem.data.placeIds.Length; j++)
                            {
                                if (platformItem.isDrag == false && platformItem.data.placeIds[j] == this.data.id && this.CheckPlace(LayerConst.PLATFORM, platformColl.transform, true))
                                {
                                    platformItem.AddChildItem(this, platformItem.transform.position.x - moveEndPoint.x, platformItem.transform.position.y - moveEndPoint.y, false);
                                    this.isDrop = true;
                                    this.ClearColls();
                                    return true;
                                }
                            }
                        }
                    }
                }
                // Ground is the fallback, searched in all sixteen directions.
                if (this.CheckPlace(LayerConst.GROUND))
                {
                    this.isDrop = true;
                    this.ClearColls();
                    return true;
                }
                // Logs an error naming the item index when no surface was found.
                Debug.LogError("物件 " + itemIndex + " 未检测到可放置区域");
            }
            this.ClearColls();
            return false;
        }
        /// <summary>
        /// Disables the collider so no further triggers fire, then shrinks to zero while jumping to
        /// the destroying item's position over 0.5 seconds; the removal event fires when the jump
        /// completes.
        /// </summary>
        private void PlayDestroyAnim(Vector3 pos)
        {
            this.coll.enabled = false;
            this.transform.DOScale(Vector3.zero, 0.5f);
            this.transform.DOJump(pos, 1, 1, 0.5f).onComplete = delegate ()
            {
                GlobalEventSystem.Fire(new BaseEvent("game.remove_item", itemIndex));
            };
        }
        /// <summary>
        /// Unlinks from the parent and starts falling only when ground is found by a ray; otherwise
        /// the item stays as it is.
        /// </summary>
        public void DropItem()
        {
            if (this.CheckPlace(LayerConst.GROUND))
            {
                if (this.parentItem != null)
                {
                    this.parentItem.RemoveChildItem(this);
                }
                this.isDrop = true;
            }
        }
        /// <summary>
        /// Finds the first qualifying hit along dirs, optionally only downward and only on
        /// colliders whose parent is the given transform. On success it sets the landing point and
        /// start point and computes the fall. Callers set isDrop themselves.
        /// </summary>
        bool CheckPlace(int layer, Transform parent = null, bool onlyCheckDown = false)
        {
            for (int i = 0; i < dirs.Length; i++)
            {
                if (onlyCheckDown == true && dirs[i].y != -2)
                {
                    continue;
                }
                RaycastHit2D[] hit2ds = this.CheckGround(dirs[i], this.transform.position, layer);
                for (int j = 0; j < hit2ds.Length; j++)
                {
                    if (hit2ds[j].collider != null)
                    {
                        if (parent != null && hit2ds[j].collider.transform.parent != parent)
                        {
                            continue;
                        }
                        this.moveEndPoint = hit2ds[j].point;
                        this.startMoveX = this.transform.position.x;
                        this.startMoveY = this.transform.position.y;
                        this.CalMoveSpeed(dirs[i]);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Like a ground CheckPlace but casting from an arbitrary point, used for children released
        /// from a parent. The fall still starts from this item's own position, and isDrop is set on
        /// success.
        /// </summary>
        public void DropDown(Vector3 pos)
        {
            pos += new Vector3(0, -0.00001f, 0);
            for (int i = 0; i < dirs.Length; i++)
            {
                RaycastHit2D[] hit2ds = this.CheckGround(dirs[i], pos, LayerConst.GROUND);
                for (int j = 0; j < hit2ds.Length; j++)
                {
                    if (hit2ds[j].collider != null)
                    {
                        this.moveEndPoint = hit2ds[j].point;
                        this.startMoveX = this.transform.position.x;
                        this.startMoveY = this.transform.position.y;
                        this.CalMoveSpeed(dirs[i]);
                        this.isDrop = true;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Slides the item right at 2 units per second for about half a second; nothing in this
        /// class starts it.
        /// </summary>
        protected IEnumerator PlaySlideAnim()
        {
            float time = 0f;
            while (time < 0.5f)
            {
                this.transform.position += new Vector3(Time.deltaTime * 2, 0, 0);
                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }
        }
        public virtual bool Eat()
        {
            return false;
        }
        void ClearColls()
        {
            this.itemColls.Clear();
            this.platformColls.Clear();
            this.eatAreaColls.Clear();
        }
        /// <summary>
        /// Resets the drop to its falling phase. A zero-length move zeroes the accelerations, so
        /// DropUpdate finishes on its first call. Otherwise each axis takes its sign from where the
        /// target lies and its size from the ray direction, falling back to the ray's own component
        /// when that axis is already aligned. For example, dir (-1,-2) toward the lower left gives
        /// accelerations of 30 * (-1, -2) / sqrt(5), about (-13.4, -26.8).
        /// </summary>
        void CalMoveSpeed(Vector2 dir)
        {
            this.moveTime = 0f;
            this.moveType = 0;
            this.isDown = true;
            if (this.startMoveX == moveEndPoint.x && this.startMoveY == moveEndPoint.y)
            {
                this.needJump = false;
                this.accSpeedX = 0f;
                this.accSpeedY = 0f;
                this.ClearColls();
                return;
            }
            if (this.data.fatNum < 0)
            {
                moveType = 2;
            }
            this.needJump = true;
            int dx = 0;
            if (startMoveX > moveEndPoint.x)
            {
                dx = -(int)Mathf.Abs(dir.x);
            }
            else if (startMoveX < moveEndPoint.x)
            {
                dx = (int)Mathf.Abs(dir.x);
            }
            else
            {
                dx = (int)dir.x;
            }
            int dy = 0;
            if (startMoveY > moveEndPoint.y)
            {
                dy = -(int)Mathf.Abs(dir.y);
            }
            else if (startMoveY < moveEndPoint.y)
            {
                dy = (int)Mathf.Abs(dir.y);
            }
            else
            {
                dy = (int)dir.y;
            }
            int num = dx * dx + dy * dy;
            this.accSpeedX = this.accSpeed * dx / Mathf.Sqrt(num);
            this.accSpeedY = this.accSpeed * dy / Mathf.Sqrt(num);
            this.ClearColls();
        }
        /// <summary>
        /// Cycles the shared slot 1..20, wrapping after 20, so overlapping drags get distinct z
        /// values in MouseDrag.
        /// </summary>
        public static int GetDragIndex()
        {
            BaseItem.curDragIndex++;
            if (BaseItem.curDragIndex > 20)
            {
                BaseItem.curDragIndex = 1;
            }
            return BaseItem.curDragIndex;
        }
        /// <summary>
        /// Starts a press: it cancels burning and plays a random click sound. soundType 1 uses the
        /// item's own player and skips while it is still playing; other types play a one-shot.
        /// isDrag is set before the lists are cleared so trigger callbacks can refill them. Only a
        /// placed child (relation 0) leaves its parent; a created child stays attached.
        /// </summary>
        public virtual void MouseDown(Vector2 mousePos)
        {
            this.StopBurn();
            if (this.data.soundType == 1)
            {
                if (this.audioPlayer == null)
                {
                    this.audioPlayer = AudioManager.Instance.CreateAudioPlayer();
                }
                if (this.audioPlayer.source.isPlaying == false)
                {
                    if (this.data.clickSound != null)
                    {
                        AudioManager.Instance.PlayAudio(this.data.clickSound[UnityEngine.Random.Range(0, this.data.clickSound.Length)], false, audioPlayer);
                    }
                }
            }
            else
            {
                if (this.data.clickSound != null)
                {
                    AudioManager.Instance.PlaySound(this.data.clickSound[UnityEngine.Random.Range(0, this.data.clickSound.Length)], 0);
                }
            }
            this.isDrag = true;
            if (this.parentItem != null && this.parentRela == 0)
            {
                this.parentItem.RemoveChildItem(this);
            }
            this.ClearColls();
            if (this.data.canDrag)
            {
                this.isDrop = false;
                this.dragIndex = GetDragIndex();
                // Toggling the collider off and on makes current overlaps register as new, so
                // OnTriggerEnter2D repopulates the lists just cleared.
                this.coll.enabled = false;
                this.coll.enabled = true;
                // Keeps the item at the same offset from the pointer instead of jumping its centre
                // to the pointer; the copies are the base that DragMoveUp animates from.
                this.difVal = this.transform.position - (Vector3)mousePos;
                this.difValX = this.difVal.x;
                this.difValY = this.difVal.y;
                this.ZoomIn();
                this.DragMoveUp();
                this.DragAngleAnim(false);
                if (this.data.scriptType != ItemScriptTypeConst.ANIMAL)
                {
                    AudioManager.Instance.PlaySound("sound_drag", 0);
                }
            }
        }
        /// <summary>
        /// Queries up to 100 overlapping colliders with an unfiltered contact filter, stopping at
        /// the first empty slot, and appends check-area colliders to platformColls without clearing
        /// it first.
        /// </summary>
        public void GetOverlapAllCollider()
        {
            ContactFilter2D contactFilter;
            contactFilter = new ContactFilter2D();
            Collider2D[] colliders = new Collider2D[100];
            this.coll.OverlapCollider(contactFilter, colliders);
            if (colliders != null)
            {
                for (int i = 0; i < colliders.Length; i++)
                {
                    Collider2D coll = colliders[i];
                    if (coll != null)
                    {
                        if (coll.gameObject.layer == LayerConst.PLATFORM_CHECK_AREA)
                        {
                            platformColls.Add(coll);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Every branch moves the item to pointer plus offset with a z staggered by drag slot. That
        /// z only takes effect for unparented scene-layer items with zero zDistance, or children
        /// with depth rule 0. Children with rules 2 or 3 stay pinned to the parent's x and at or
        /// above its y.
        /// </summary>
        public virtual void MouseDrag(Vector2 mousePos)
        {
            if (this.data.canDrag)
            {
                if (this.parentItem != null)
                {
                    isCheckParent = false;
                    for (int i = 0; i < itemColls.Count; i++)
                    {
                        if (itemColls[i].item == this.parentItem)
                        {
                            this.SetPosition(mousePos.x + this.difVal.x, mousePos.y + this.difVal.y, ZAxisConst.SELECT_ITEM - dragIndex * 0.0001f, true);
                            isCheckParent = true;
                            break;
                        }
                    }
                    if (isCheckParent == false)
                    {
                        this.SetPosition(mousePos.x + this.difVal.x, mousePos.y + this.difVal.y, ZAxisConst.SELECT_ITEM - dragIndex * 0.0001f, true);
                    }
                }
                else
                {
                    this.SetPosition(mousePos.x + this.difVal.x, mousePos.y + this.difVal.y, ZAxisConst.SELECT_ITEM - dragIndex * 0.0001f, true);
                }
            }
        }
        /// <summary>
        /// Places a child at x minus its stored X offset while the parent's facing is unchanged
        /// since attaching, and at x plus the offset once it has flipped; y always subtracts.
        /// </summary>
        public void SetChildPosition(BaseItem child, float x, float y)
        {
            if (child.parentScaleX == this.archiveData.scaleX)
            {
                child.SetPosition(x - child.parentRelX, y - child.parentRelY, 0);
            }
            else
            {
                child.SetPosition(x + child.parentRelX, y - child.parentRelY, 0);
            }
        }
        public virtual void TurnTo(int dir)
        {
        }
        /// <summary>
        /// Applies the depth rule for the item's layer and parent relation. Distant-layer items use
        /// a fixed z and skip child updates. Rule 0 uses the given z while dragging, else parent z
        /// - placeDist + y * 0.00001, so lower children sit at smaller z. Rule 1 is parent z +
        /// placeDist. Rules 2 and 3 pin x to the parent and keep y at or above it, with z minus or
        /// plus placeDist.
        /// </summary>
        public void SetPosition(float x, float y, float z, bool isDrag = false)
        {
            if (this.archiveData.layer == GameConst.LAYER_DIST)
            {
                this.transform.position = new Vector3(x, y, ZAxisConst.DIS_LAYER - this.data.zDistance);
            }
            else
            {
                if (this.parentItem != null)
                {
                    if (this.parentLayer == 0)
                    {
                        if (isDrag == true)
                        {
                            this.transform.position = new Vector3(x, y, z);
                        }
                        else
                        {
                            this.transform.position = new Vector3(x, y, this.parentItem.transform.position.z - this.placeDist + y * 0.00001f);
                        }
                    }
                    else if (this.parentLayer == 1)
                    {
                        this.transform.position = new Vector3(x, y, this.parentItem.transform.position.z + this.placeDist);
                    }
                    else if (this.parentLayer == 2)
                    {
                        if (y > this.parentItem.transform.position.y)
                        {
                            this.transform.position = new Vector3(this.parentItem.transform.position.x, y, this.parentItem.transform.position.z - this.placeDist);
                        }
                        else
                        {
                            this.transform.position = new Vector3(this.parentItem.transform.position.x, this.parentItem.transform.position.y, this.parentItem.transform.position.z - this.placeDist);
                        }
                    }
                    else if (this.parentLayer == 3)
                    {
                        if (y > this.parentItem.transform.position.y)
                        {
                            this.transform.position = new Vector3(this.parentItem.transform.position.x, y, this.parentItem.transform.position.z + this.placeDist);
                        }
                        else
                        {
                            this.transform.position = new Vector3(this.parentItem.transform.position.x, this.parentItem.transform.position.y, this.parentItem.transform.position.z + this.placeDist);
                        }
                    }
                }
                else
                {
                    if (this.archiveData.layer == GameConst.LAYER_FORE)
                    {
                        this.transform.position = new Vector3(x, y, ZAxisConst.FOR_LAYER - this.data.zDistance);
                    }
                    else
                    {
                        if (this.data.zDistance != 0f)
                        {
                            this.transform.position = new Vector3(x, y, ZAxisConst.SCENE_LAYER - this.data.zDistance);
                        }
                        else
                        {
                            this.transform.position = new Vector3(x, y, z);
                        }
                    }
                }
                // Children follow every move and have their own drop cancelled so DropUpdate does
                // not pull them elsewhere.
                for (int i = 0; i < this.childItems.Count; i++)
                {
                    BaseItem child = this.childItems[i];
                    child.isDrop = false;
                    this.SetChildPosition(child, x, y);
                }
            }
        }
        /// <summary>
        /// Removes the first recorded overlap for the collider and returns its item, or null when
        /// it was never recorded.
        /// </summary>
        BaseItem RemoveItemColl(Collider2D coll)
        {
            for (int i = 0; i < this.itemColls.Count; i++)
            {
                ColliderData collData = this.itemColls[i];
                if (collData.coll == coll)
                {
                    this.itemColls.RemoveAt(i);
                    return collData.item;
                }
            }
            return null;
        }
        /// <summary>
        /// Schedules child creation after time seconds; calling again replaces the pending delay.
        /// </summary>
        public void CreateChild(float time)
        {
            this.isWaitCreateChild = true;
            this.waitCreateChildTime = time;
        }
        /// <summary>
        /// Adds time and, once more than 0.4 has built up, runs one tick and resets the counter.
        /// While red exceeds 180 a tick lowers red, green and blue by 5, 9 and 10, and clamps to
        /// (180, 120, 100) once red reaches 180. For example, red 200 takes four ticks. Smoke shows
        /// on every third tick: shown on tick 1, skipped on ticks 2 and 3, shown on tick 4.
        /// </summary>
        public virtual void Burn(float time)
        {
            this.burnTickTime += time;
            if (this.burnTickTime > 0.4f)
            {
                this.burnTickTime = 0;
                if (this.GetColor().r > 180)
                {
                    Color32 color = this.GetColor();
                    color.r -= 5;
                    color.g -= 9;
                    color.b -= 10;
                    if (color.r <= 180)
                    {
                        color.r = 180;
                        color.g = 120;
                        color.b = 100;
                        this.SetColor(color);
                    }
                    else
                    {
                        this.SetColor(color);
                    }
                }
                if (this.smokeEfcFlag <= 0)
                {
                    this.ShowSmoke();
                    this.smokeEfcFlag = 2;
                }
                else
                {
                    this.smokeEfcFlag -= 1;
                }
            }
        }
        /// <summary>
        /// Resets the tick counter and smoke counter so the next Burn shows smoke on its first
        /// tick; the tint already applied is left as is.
        /// </summary>
        public void StopBurn()
        {
            this.burnTickTime = 0f;
            this.smokeEfcFlag = 0;
        }
        protected int smokeEfcFlag;
        private Transform smoke;
        /// <summary>
        /// Spawns a pooled smoke effect at the model's position and returns it to the pool with a
        /// delay of 2.
        /// </summary>
        private void ShowSmoke()
        {
            Transform smoke = GamePoolManager.Instance.Spawn(PathConst.EFFECT + "efc_smoke_3");
            smoke.position = this.model.position;
            smoke.localScale = Vector3.one;
            GamePoolManager.Instance.Despawn(smoke, 2);
        }
        /// <summary>
        /// Base items report a default Color32; subclasses with a renderable color override both
        /// this and SetColor.
        /// </summary>
        public virtual Color32 GetColor()
        {
            return new Color32();
        }
        public virtual void SetColor(Color32 color)
        {
        }
        /// <summary>
        /// Reuses a live blink effect or spawns one sized by item type. It is parented to the
        /// model, scaled by 1 / data.scale to offset the configured scale, and set 0.0001 in front
        /// locally. The 3-second removal timer is restarted.
        /// </summary>
        public void ShowBlinkEfc()
        {
            if (this.blinkEfc == null)
            {
                if (this.data.type == ItemTypeConst.MIDDLE_ANIM)
                {
                    this.blinkEfc = GamePoolManager.Instance.Spawn(PathConst.EFFECT + "efc_blink_2");
                }
                else if (this.data.type == ItemTypeConst.BIG_ANIM)
                {
                    this.blinkEfc = GamePoolManager.Instance.Spawn(PathConst.EFFECT + "efc_blink_3");
                }
                else
                {
                    this.blinkEfc = GamePoolManager.Instance.Spawn(PathConst.EFFECT + "efc_blink_1");
                }
            }
            this.blinkEfc.SetParent(this.model);
            this.blinkEfc.localScale = new Vector3(1 / this.data.scale, 1 / this.data.scale);
            this.blinkEfc.localPosition = new Vector3(0, 0, -0.0001f);
            this.StopCoroutine("StartShowBlinkEfc");
            this.StartCoroutine("StartShowBlinkEfc");
        }
        IEnumerator StartShowBlinkEfc()
        {
            yield return new WaitForSeconds(3);
            this.DestroyBlinkEfc();
        }
        private void DestroyBlinkEfc()
        {
            if (this.blinkEfc != null)
            {
                GamePoolManager.Instance.Despawn(this.blinkEfc);
                this.blinkEfc = null;
            }
        }
        /// <summary>
        /// Returns the pooled blink effect and releases the dedicated audio player so neither
        /// outlives the item.
        /// </summary>
        private void OnDestroy()
        {
            this.DestroyBlinkEfc();
            if (this.audioPlayer != null)
            {
                AudioManager.Instance.RemoveAudio(this.audioPlayer);
                this.audioPlayer = null;
            }
        }
    }
}
