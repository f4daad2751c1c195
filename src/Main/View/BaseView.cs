/*
 * Base for UI views built from a prefab that is loaded on demand. The first Open starts an
 * asynchronous ResourceLoader. OnLoadComplete then instantiates the prefab under the parent,
 * activates it, lets subclasses wire it up in OnLoaded and fires VIEW_OPEN. Later Open calls only
 * reactivate the instance. Close either hides the instance or destroys it and resets state, so the
 * next Open loads it again.
 */
using UnityEngine;
using Game.Core;
using Game.Core.Loader;
using Game.Manager;
using Game.Main.Event;

namespace Game.Main.View
{
    public class BaseView : EventObject
    {
        public GameObject prefab;
        public Transform transform;
        protected Transform parent;
        protected string prefabPath;
        /// <summary>
        /// Subclasses set this before Open. It is passed to the loader and becomes the instance's
        /// name.
        /// </summary>
        protected string viewName;
        /// <summary>
        /// Set when a load is requested, so repeated Open calls while that load is pending start no
        /// second one.
        /// </summary>
        protected bool isLoad;
        protected bool isInitComplete;

        public BaseView(string prefabPath) : this(prefabPath, UIManager.Instance.uiLayer)
        {
        }

        public BaseView(string prefabPath, Transform parent)
        {
            this.prefabPath = prefabPath;
            this.parent = parent;
        }

        public virtual void Open()
        {
            if (prefab == null)
            {
                if (!isLoad)
                {
                    isLoad = true;
                    Load();
                }
            }
            else
            {
                ActiveView();
                Fire(new BaseEvent(ViewEvent.VIEW_OPEN));
            }
         }
		

        public virtual void Close(bool isDestroy = false)
        {
            // Hiding is skipped when the view is not open, but destroying always proceeds.
            if(IsOpen || isDestroy)
            {
                if (isDestroy)
                {
                    UIManager.Instance.RemoveView(this);
                    GameObject.Destroy(prefab);
                    prefab = null;
                    // Cleared so that a later Open loads the prefab again.
                    isLoad = false;
                    AssetBundleManager.Instance.UnloadUnusedAssets();
                }
                else
                {
                    prefab.SetActive(false);
                }
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            Close(true);
        }

        public virtual void Load()
        {
            ResourceLoader loader = new ResourceLoader(prefabPath, viewName);
            loader.Bind(LoadEvent.LOAD_COMPLETE, new EventObjectHandler(OnLoadComplete));
            loader.Load();
        }

        private void OnLoadComplete(BaseEvent evt)
        {
            ResourceLoader loader = (ResourceLoader)evt.sender;
            // Without a parent nothing is instantiated and no VIEW_OPEN is fired, but the loader
            // is still destroyed.
            if (parent != null)
            {
                prefab = GameObject.Instantiate((GameObject)loader.resource);
                transform = prefab.transform;
                transform.SetParent(parent, false);
                transform.name = viewName;
                // ActiveView runs before OnLoaded, so subclasses work on an active, registered
                // instance. isInitComplete is set only after their setup.
                ActiveView();
                OnLoaded();
                isInitComplete = true;
                Fire(new BaseEvent(ViewEvent.VIEW_OPEN));
            }
            loader.Destroy();
        }

        protected virtual void ActiveView()
        {
            prefab.SetActive(true);
            UIManager.Instance.AddView(this);
        }

        public bool IsOpen
        {
            get
            {
                return prefab != null && prefab.activeSelf;
            }
        }

        public bool IsInitComplete
        {
            get
            {
                return prefab != null && isInitComplete;
            }
        }

        protected virtual void OnLoaded()
        {
        }

        /// <summary>
        /// Transform.Find returns null for a missing child. The catch covers calls made before
        /// loading, when transform is still null.
        /// </summary>
        public Transform GetChild(string name)
        {
            try
            {
                return transform.Find(name);
            }
            catch (System.Exception err)
            {
                Trace.Log(err.Message);
                return null;
            }
        }
    }
}
