/*
 * Shows a sprite in a UI Image, loading it asynchronously through SpriteLoader. The container
 * either wraps an Image already on a given transform and hides it until a sprite arrives, or, when
 * no transform is given, creates a new GameObject with an Image under parent once loading
 * finishes. SetImage or Init starts a load. OnLoadComplete then picks the sprite, applies the
 * stored colour, enables the image, sizes it natively and calls completeAction. The colour is kept
 * in a field, so a SetColor call made before a load still takes effect when it completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Core;
using Game.Core.Loader;
using Game.Const;

namespace Game.Main.View.Scene
{
    /// <summary>
    /// 图片容器
    /// </summary>
    public class ImageContainer
    {
        /// <summary>
        /// 图片资源文件路径
        /// </summary>
        public string path;
        /// <summary>
        /// 资源名
        /// </summary>
        public string resourceName;
        /// <summary>
        /// 图片名
        /// </summary>
        public string spriteName;
        /// <summary>
        /// Transform
        /// </summary>
        public Transform transform;
        /// <summary>
        ///父级
        /// </summary>
        public Transform parent;
        /// <summary>
        /// image
        /// </summary>
        public Image image;
        /// <summary>
        /// 加载器
        /// </summary>
        private SpriteLoader loader;
        /// <summary>
        /// 加载完成回调
        /// </summary>
        public System.Action completeAction;
        /// <summary>
        /// 层数
        /// </summary>
        private int layer = LayerConst.UI;
        /// <summary>
        /// 颜色
        /// </summary>
        private Color color = Color.white;

        /// <summary>
        /// Leaves path null, so set one with SetImage before calling Init.
        /// </summary>
        public ImageContainer(Transform transform = null)
        {
            this.transform = transform;
            image = transform != null ? transform.gameObject.GetComponent<Image>() : null;
            if (image != null)
            {
                image.enabled = false;
            }
        }

        public ImageContainer(string path, string resourceName, Transform transform = null, string spriteName = "", int layer = LayerConst.UI)
        {
            this.path = path;
            this.resourceName = resourceName;
            this.transform = transform;
            image = transform != null ? transform.gameObject.GetComponent<Image>() : null;
            if (image != null)
            {
                image.enabled = false;
            }
            this.spriteName = spriteName;
            this.layer = layer;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // A pending loader is destroyed and dropped before a new one starts, so only the
            // newest request keeps a loader.
            if (loader != null)
            {
                loader.Destroy(false);
                loader = null;
            }
            // An empty path starts no load, so the image stays as it was and completeAction is not
            // called.
            if (this.path.Equals(string.Empty))
            {
                return;
            }
            loader = new SpriteLoader(this.path, resourceName, true);
            loader.Bind(Event.LoadEvent.LOAD_COMPLETE, new EventObjectHandler(OnLoadComplete));
            loader.Load();
        }

        /// <summary>
        /// 设置颜色
        /// </summary>
        public void SetColor(Color color)
        {
            this.color = color;
            if (image != null)
            {
                image.color = color;
            }
        }

        /// <summary>
        /// 设置材质
        /// </summary>
        public void SetMaterial(Material mat)
        {
            if (image != null)
            {
                image.material = mat;
            }
        }

        /// <summary>
        /// 刷新图片
        /// </summary>
        public void SetImage(string path, string resourceName, string spriteName = "", int layer = LayerConst.UI)
        {
            // Identical path, resource and sprite name skip reloading but still call
            // completeAction, so callers get the callback either way. The layer is not compared.
            if(this.path == path && this.resourceName == resourceName && this.spriteName == spriteName)
            {
                if (completeAction != null)
                {
                    completeAction();
                }
                return;
            }
            this.path = path;
            this.resourceName = resourceName;
            this.spriteName = spriteName;
            this.layer = layer;
            if (image != null)
            {
                // Alpha 0 hides the old sprite while loading. The stored color field is untouched
                // and is reapplied in OnLoadComplete.
                image.color = new Color(1, 1, 1, 0);
            }
            Init();
        }

        /// <summary>
        /// 资源加载完成
        /// </summary>
        private void OnLoadComplete(BaseEvent evt)
        {
            if (transform == null)
            {
                // A new GameObject named after the resource goes under parent with its local
                // position values kept (SetParent with false). With a null parent it sits at the
                // scene root.
                transform = new GameObject().transform;
                transform.name = this.resourceName;
                transform.gameObject.layer = layer;
                transform.SetParent(parent, false);
                image = transform.gameObject.AddComponent<Image>();
                // Read again because adding an Image, which requires a RectTransform, replaces the
                // GameObject's Transform.
                transform = image.transform;
            }
            else
            {
                if (image == null)
                {
                    image = transform.gameObject.GetComponent<Image>();
                }
            }
            // An empty spriteName takes the first sprite. Otherwise the first sprite with a
            // matching name is used, and with no match the image keeps its previous sprite.
            if (spriteName.Equals(string.Empty))
            {
                image.sprite = loader.resource[0];
            }
            else
            {
                for (int i = 0; i < loader.resource.Length; i++)
                {
                    if (loader.resource[i].name.Equals(spriteName))
                    {
                        image.sprite = loader.resource[i];
                        break;
                    }
                }
            }
            image.color = color;
            image.enabled = true;
            // SetNativeSize sizes the RectTransform to the sprite's pixel dimensions.
            image.SetNativeSize();
            loader.Destroy(false);
            loader = null;
            if (completeAction != null)
            {
                completeAction();
            }
        }
    }
}
