/*
 * Loads a map prefab chosen by mapId and manages it as parallax layers, ambient effect pools and
 * map events. Init requests the resource. OnResourceLoadComplete instantiates it, reads each
 * layer's Border offset, indexes the MapEvent components, binds the global activate and stop
 * events, builds the effects and only then fires LOAD_COMPLETE. Later calls start, stop, end or
 * collide events by id, place layers against a scale, and tint the distant sprites. ClearMap
 * undoes the bindings and destroys the instance.
 */
using System.Collections.Generic;
using UnityEngine;
using BasicScript.Event;
using Game.Component.Event;
using Game.Component.Item;
using Game.Core;
using Game.Core.Loader;
using Game.Manager;
using Game.Main.Event;
namespace Game.Main.View.Scene
{
	/// <summary>
	/// 场景地图
	/// </summary>
	public class Map : EventObject
	{
		/// <summary>
		/// Must be set before Init, since it forms both the prefab folder and the file name.
		/// </summary>
		public int mapId;
		public Transform map;
		public Transform sceneLayer;
		public Transform sceneLayerItem;
		public Transform sceneLayerAudio;
		/// <summary>
		/// World x of SceneLayer/Border. Each other layer's border value is this minus its own
		/// Border x.
		/// </summary>
		public float sceneLayerBorder;
		public Transform midLayer0;
		public float midLayerBorder0;
		public Transform midLayer1;
		public float midLayerBorder1;
		public Transform midLayer2;
		public float midLayerBorder2;
		public Transform midLayer3;
		public float midLayerBorder3;
		public Transform midLayer4;
		public float midLayerBorder4;
		public Transform midLayer5;
		public float midLayerBorder5;
		public Transform distLayer;
		public Transform distLayerItem;
		public float distLayerWidth;
		public float distLayerBorder;
		private SpriteRenderer[] distLayerSprites;
		public Transform foreLayer;
		public Transform foreLayerItem;
		public float foreLayerBorder;
		public Transform groundTrans;
		private MapEffect[] firefly1s;
		private MapEffect[] firefly2s;
		private MapEffect[] snow1s;
		/// <summary>
		/// The map events placed in the map, by the id after the first dot of their names.
		/// </summary>
		public Dictionary<int, MapEvent> mapEvents = new Dictionary<int, MapEvent>();
		public Map()
		{
		}
		
		public override void Init()
		{
			// Completion is handled in OnResourceLoadComplete through the LOAD_COMPLETE binding.
			var resLoader = new ResourceLoader("prefabs/map/map" + mapId, "Map" + mapId + ".prefab", false);
			resLoader.Bind(LoadEvent.LOAD_COMPLETE, OnResourceLoadComplete);
			resLoader.Load();
		}
		
		private void OnResourceLoadComplete(BaseEvent evt)
		{
			var resLoader = evt.sender as ResourceLoader;
			map = GameObject.Instantiate((GameObject)resLoader.resource).transform;
			map.name = "Map";
			map.localPosition = new Vector3(0, 0, 0);
			sceneLayer = map.Find("SceneLayer");
			sceneLayerItem = sceneLayer.Find("Item");
			// Borders are read right after the map is placed at the origin.
			sceneLayerBorder = sceneLayer.Find("Border").position.x;
			sceneLayerAudio = sceneLayer.Find("Audio");
			distLayer = map.Find("DistLayer");
			distLayerItem = distLayer.Find("Item");
			distLayerWidth = distLayer.Find("Border").position.x;
			// Example: a scene border at 20 and a layer border at 12 give 8, which
			// SetLayerPosition multiplies by the scale.
			distLayerBorder = sceneLayerBorder - distLayerWidth;
			distLayerSprites = distLayer.Find("Texture").GetComponentsInChildren<SpriteRenderer>();
			foreLayer = map.Find("ForeLayer");
			foreLayerItem = foreLayer.Find("Item");
			foreLayerBorder = sceneLayerBorder - foreLayer.Find("Border").position.x;
			midLayer0 = map.Find("MiddleLayer0");
			midLayerBorder0 = sceneLayerBorder - midLayer0.Find("Border").position.x;
			midLayer1 = map.Find("MiddleLayer1");
			midLayerBorder1 = sceneLayerBorder - midLayer1.Find("Border").position.x;
			midLayer2 = map.Find("MiddleLayer2");
			midLayerBorder2 = sceneLayerBorder - midLayer2.Find("Border").position.x;
			midLayer3 = map.Find("MiddleLayer3");
			midLayerBorder3 = sceneLayerBorder - midLayer3.Find("Border").position.x;
			midLayer4 = map.Find("MiddleLayer4");
			midLayerBorder4 = sceneLayerBorder - midLayer4.Find("Border").position.x;
			midLayer5 = map.Find("MiddleLayer5");
			midLayerBorder5 = sceneLayerBorder - midLayer5.Find("Border").position.x;
			groundTrans = map.Find("Ground");
			// Inactive events are included. Two events with the same eventId leave only the one
			// found later.
			MapEvent[] evts = map.GetComponentsInChildren<MapEvent>(true);
			for(int i = 0; i < evts.Length; i++)
			{
				mapEvents[evts[i].eventId] = evts[i];
			}
			// ClearMap removes these bindings; until then the handlers stay bound.
			GlobalEventSystem.Bind(GameEvent.ACTIVE_EVT, OnActiveEvt);
			GlobalEventSystem.Bind(GameEvent.STOP_EVT, OnStopEvt);
			InitEffects();
			resLoader.Destroy();
			// Fired only after layers, events and effects are ready.
			Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
		}
		
		/// <summary>
		/// Starts the events that are not passive; the scene calls it once it is built.
		/// </summary>
		public void StartEvents()
		{
			// Passive events are left for ACTIVE_EVT to start by id.
			foreach(MapEvent evt in mapEvents.Values)
			{
				if(!evt.isPassiveEvent)
				{
					ActiveEvent(evt);
				}
			}
		}

		/// <summary>
		/// An event that acts on a scene item takes that item by its itemIndex as it starts.
		/// </summary>
		private void ActiveEvent(MapEvent evt)
		{
			if(evt is EventClrItem)
			{
				((EventClrItem)evt).item = Scene.Instance.GetItem(((EventClrItem)evt).itemIndex);
			}
			else if(evt is EventMove)
			{
				// A move event gets null when no item has that index.
				BaseItem item = Scene.Instance.GetItem(((EventMove)evt).itemIndex);
				((EventMove)evt).item = item == null ? null : item.transform;
			}
			evt.Active();
		}

		private void OnActiveEvt(BaseEvent evt)
		{
			// The event parameters must be an int array. Ids with no matching event are skipped.
			int[] ids = (int[])evt.Parameters;
			for(int i = 0; i < ids.Length; i++)
			{
				if(mapEvents.ContainsKey(ids[i]))
				{
					ActiveEvent(mapEvents[ids[i]]);
				}
			}
		}

		private void OnStopEvt(BaseEvent evt)
		{
			int[] ids = (int[])evt.Parameters;
			for(int i = 0; i < ids.Length; i++)
			{
				if(mapEvents.ContainsKey(ids[i]))
				{
					// Stopping returns the event to WAIT rather than ending it.
					mapEvents[ids[i]].SetState(EventState.WAIT);
				}
			}
		}

		/// <summary>
		/// Ends an event by id; a CREATE item event ends here once its item is created.
		/// </summary>
		public void EndEvent(int eventId)
		{
			if(mapEvents.ContainsKey(eventId))
			{
				mapEvents[eventId].End();
			}
		}

		/// <summary>
		/// Ends the collision events waiting for these two items to touch.
		/// </summary>
		public void CheckCollision(int itemIndex, int collItemIndex)
		{
			foreach(MapEvent evt in mapEvents.Values)
			{
				EventCollision coll = evt as EventCollision;
				// The pair matches in either order, and only events in PLAYING react.
				if(coll != null && coll.GetState() == EventState.PLAYING
					&& (coll.itemIndex == itemIndex && coll.collItemIndex == collItemIndex || coll.itemIndex == collItemIndex && coll.collItemIndex == itemIndex))
				{
					coll.OnCollision();
				}
			}
		}

		/// <summary>
		/// The firefly1s pool grows with whScale: 14 under 1.5, 17 under 1.8, otherwise 20.
		/// firefly2s holds 5 and snow1s holds 10. The prefab's first child under each Effect node
		/// becomes element 0.
		/// </summary>
		private void InitEffects()
		{
			GameObject firefly0 = sceneLayer.Find("Effect/1").GetChild(0).gameObject;
			if(CameraManager.Instance.whScale < 1.5f)
			{
				firefly1s = new MapEffect[14];
			}
			else if(CameraManager.Instance.whScale < 1.8f)
			{
				firefly1s = new MapEffect[17];
			}
			else
			{
				firefly1s = new MapEffect[20];
			}
			firefly1s[0] = new MapEffect(firefly0.transform, 0);
			InitEffects(firefly1s, firefly0, 0);
			GameObject firefly02 = sceneLayer.Find("Effect/2").GetChild(0).gameObject;
			firefly2s = new MapEffect[5];
			firefly2s[0] = new MapEffect(firefly02.transform, 1);
			InitEffects(firefly2s, firefly02, 1);
			GameObject snow0 = sceneLayer.Find("Effect/3").GetChild(0).gameObject;
			snow1s = new MapEffect[10];
			snow1s[0] = new MapEffect(snow0.transform, 2);
			InitEffects(snow1s, snow0, 2);
		}
		
		private void InitEffects(MapEffect[] efc, GameObject demo, int type)
		{
			// Fills slots from 1 onward with clones placed under the template's parent, at its
			// local position and with unit scale.
			for(int i = 1; i < efc.Length; i++)
			{
				Transform t = GameObject.Instantiate(demo).transform;
				t.SetParent(demo.transform.parent);
				t.localPosition = demo.transform.localPosition;
				t.localScale = Vector3.one;
				efc[i] = new MapEffect(t, type);
			}
		}
		
		public void UpdateEffects()
		{
			// The null checks make this do nothing before the map has loaded and after ClearMap.
			if(firefly1s != null)
			{
				for(int i = 0; i < firefly1s.Length; i++)
				{
					firefly1s[i].Update();
				}
			}
			if(firefly2s != null)
			{
				for(int i = 0; i < firefly2s.Length; i++)
				{
					firefly2s[i].Update();
				}
			}
			if(snow1s != null)
			{
				for(int i = 0; i < snow1s.Length; i++)
				{
					snow1s[i].Update();
				}
			}
		}
		
		public void InitOtherItemsPosition()
		{
			Transform trans = sceneLayer.Find("Texture/Other");
			int num = trans.childCount;
			for(int i = 0; i < num; i++)
			{
				Transform child = trans.GetChild(i);
				// Copies each child's y into its z, so depth follows height.
				child.position = new Vector3(child.position.x, child.position.y, child.position.y);
			}
		}
		
		public void SetLayerPosition(float scale)
		{
			if(foreLayer != null)
			{
				// Each layer sits at its border offset times scale; an offset of 8 with scale 0.5
				// puts it at x 4.
				foreLayer.position = new Vector3(foreLayerBorder * scale, foreLayer.position.y, foreLayer.position.z);
			}
			if(distLayer != null)
			{
				distLayer.position = new Vector3(distLayerBorder * scale, distLayer.position.y, distLayer.position.z);
			}
			if(midLayer0 != null)
			{
				midLayer0.position = new Vector3(midLayerBorder0 * scale, midLayer0.position.y, midLayer0.position.z);
			}
			if(midLayer1 != null)
			{
				midLayer1.position = new Vector3(midLayerBorder1 * scale, midLayer1.position.y, midLayer1.position.z);
			}
			if(midLayer2 != null)
			{
				midLayer2.position = new Vector3(midLayerBorder2 * scale, midLayer2.position.y, midLayer2.position.z);
			}
			if(midLayer3 != null)
			{
				midLayer3.position = new Vector3(midLayerBorder3 * scale, midLayer3.position.y, midLayer3.position.z);
			}
			if(midLayer4 != null)
			{
				midLayer4.position = new Vector3(midLayerBorder4 * scale, midLayer4.position.y, midLayer4.position.z);
			}
			if(midLayer5 != null)
			{
				midLayer5.position = new Vector3(midLayerBorder5 * scale, midLayer5.position.y, midLayer5.position.z);
			}
		}
		
		public void SetSkyColor(float val)
		{
			if(distLayerSprites != null)
			{
				// A val of 0 tints the sky (170,125,125)/255 and 1 gives white. Values in between
				// blend linearly.
				float red = (170f + val * 85f) / 255f;
				float greenBlue = (125f + val * 130f) / 255f;
				for(int i = 0; i < distLayerSprites.Length; i++)
				{
					distLayerSprites[i].color = new Color(red, greenBlue, greenBlue, 1f);
				}
			}
		}
		
		public void ClearMap()
		{
			// Dropping the pools makes UpdateEffects skip them once the map is destroyed.
			firefly1s = null;
			firefly2s = null;
			snow1s = null;
			GlobalEventSystem.UnBind(GameEvent.ACTIVE_EVT, OnActiveEvt);
			GlobalEventSystem.UnBind(GameEvent.STOP_EVT, OnStopEvt);
			mapEvents.Clear();
			if(map != null)
			{
				// DestroyImmediate removes the instance within this call.
				GameObject.DestroyImmediate(map.gameObject);
				map = null;
			}
		}
	}
}
