/*
 * Loads the scene's binary configuration tables (events, origami, compose recipes, storage boxes
 * and items) from MemoryStreams into arrays, answers lookups over them by linear search, and
 * converts the scene's placed-item save data to and from JSON. Each Parse*Config method must run
 * before its lookups, because those loop over arrays that stay null until they are parsed. Items
 * are linked to events lazily: GetItemData turns the id lists stored by ParseItemConfig into
 * EventData lists, so ParseEventConfig must have run first. ParseArchiveData reads the origami and
 * map save strings from SaveManager and rebuilds itemArchiveData through GetItemData and
 * NewItemArchiveData. PackageArchiveData and PackageOrigamiData go the other way.
 */
using System.Collections.Generic;
using System.IO;
using Game.Core;
using Game.Const;
using Game.Utils;
using Game.Manager;
using SimpleJSON;

namespace Game.Main.Model.Scene
{
	//收集箱数据
	public class StorageBoxData
	{
		/** ID */
		public int id;
		/** 宽度 */
		public int width;
		/** 装饰物件ID */
		public int itemId;
	}

	/// <summary>
	/// Singleton, so every caller shares the same config arrays and archive lists, and reparsing a
	/// table replaces it for all of them.
	/// </summary>
	public class SceneModel : Singleton<SceneModel>
	{
		/** 合成配置 */
		public ComposeData[] composeConfig;
		/** 收集箱配置 */
		public StorageBoxData[] storageBoxConfig;
		/** 物件配置 */
		public ItemData[] itemConfig;
		/** 物件存档数据 */
		public List<ItemArchiveData> itemArchiveData = new List<ItemArchiveData>();
		/** 事件配置 */
		public EventData[] eventConfig = null;
        /// <summary>
        /// Filled by ParseOrigamiConfig and searched by the two GetOrigami lookups.
        /// </summary>
        public OrigamiData[] origamiConfig;
        /// <summary>
        /// Item ids added through AddOrigamiData, kept free of duplicates, and turned into a
        /// comma-joined save string by PackageOrigamiData.
        /// </summary>
        public List<int> origamiData = new List<int>();

        public SceneModel()
        {

        }

        ///此方法必须存在
        public void InitData()
        {

        }

        /// <summary>
        /// 事件配置解析
        /// </summary>
        /// <param name="ms"></param>
        public void ParseEventConfig(MemoryStream ms)
        {
            // Stream layout: an int32 record count, then for each record an int32 id, four bytes
            // (type, subType, trigger probability, trigger type) and a string whose meaning
            // depends on type and subType.
            int eventCount = ParseUtil.ReadInt32(ms);
            eventConfig = new EventData[eventCount];
            for (int i = 0; i < eventCount; i++)
            {
                EventData eventData = new EventData();
                eventData.id = ParseUtil.ReadInt32(ms);
                eventData.type = ParseUtil.ReadByte(ms);
                eventData.subType = ParseUtil.ReadByte(ms);
                eventData.triggerProb = ParseUtil.ReadByte(ms);
                eventData.triggerType = ParseUtil.ReadByte(ms);
                string param = ParseUtil.ReadString(ms);
                // Type 1 records are the only ones GetItemEventData accepts as click events. A
                // subType not matched below leaves every param at its default.
                if (eventData.type == 1)
                {
                    if (eventData.subType == GameConst.CLICK_EVT_CHANGE)
                    {
                        eventData.param_1 = int.Parse(param);
                    }
                    else if (eventData.subType == GameConst.CLICK_EVT_CHANGE_OTHER)
                    {
                        // Format "a,b,c|n": ids before the bar go to param_2 and the number after
                        // it to param_1, e.g. "3,7|2" gives [3,7] and 2. A missing bar throws on
                        // arr[1].
                        string[] arr = param.Split('|');
                        string[] arr1 = arr[0].Split(',');
                        eventData.param_2 = new int[arr1.Length];
                        for (int j = 0; j < eventData.param_2.Length; j++)
                        {
                            eventData.param_2[j] = int.Parse(arr1[j]);
                        }
                        eventData.param_1 = int.Parse(arr[1]);
                    }
                    else if (eventData.subType == GameConst.CLICK_EVT_CREATE)
                    {
                        // Needs exactly two comma-separated values; any other count logs an error
                        // and leaves param_2 null.
                        string[] arr = param.Split(',');
                        if (arr.Length == 2)
                        {
                            eventData.param_2 = new int[2];
                            eventData.param_2[0] = int.Parse(arr[0]);
                            eventData.param_2[1] = int.Parse(arr[1]);
                        }
                        else
                        {
                            Trace.LogError("事件" + eventData.id + "配置错误！");
                        }
                    }
                    else if (eventData.subType == GameConst.CLICK_EVT_SHAKE)
                    {
                        eventData.param_1 = int.Parse(param);
                    }
                }
                else if (eventData.type == 2)
                {
                    // Type 2 records are the only ones GetItemEventData accepts as drag events.
                    if (eventData.subType == GameConst.DRAG_EVT_ANIM)
                    {
                        // Text before the bar becomes param_2 and the text after it is kept as the
                        // string param_3, e.g. "4,6|idle" gives [4,6] and "idle".
                        string[] arr = param.Split('|');
                        string[] arr1 = arr[0].Split(',');
                        eventData.param_2 = new int[arr1.Length];
                        for (int j = 0; j < eventData.param_2.Length; j++)
                        {
                            eventData.param_2[j] = int.Parse(arr1[j]);
                        }
                        eventData.param_3 = arr[1];
                    }
                }
                eventConfig[i] = eventData;
            }
        }

        public void ParseOrigamiConfig(MemoryStream ms)
        {
            // Layout: an int32 count, then an int32 id and an int32 item id per record.
            int count = ParseUtil.ReadInt32(ms);
            origamiConfig = new OrigamiData[count];
            for (int i = 0; i < count; i++)
            {
                OrigamiData origamiData = new OrigamiData();
                origamiData.id = ParseUtil.ReadInt32(ms);
                origamiData.itemId = ParseUtil.ReadInt32(ms);
                origamiConfig[i] = origamiData;
            }
        }

        /// <summary>
        /// Returns the first record with this id, or null when there is none. origamiConfig must
        /// already be parsed, or the loop throws on null.
        /// </summary>
        public OrigamiData GetOrigamiData(int id)
        {
            for (int i = 0; i < origamiConfig.Length; i++)
            {
                OrigamiData data = origamiConfig[i];
                if (data.id == id)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetOrigamiData but matched on itemId, so it maps an item back to its
        /// record.
        /// </summary>
        public OrigamiData GetOrigamiDataByItemId(int id)
        {
            for (int i = 0; i < origamiConfig.Length; i++)
            {
                OrigamiData data = origamiConfig[i];
                if (data.itemId == id)
                {
                    return data;
                }
            }
            return null;
        }

		/// <summary>
		/// 合成配置解析
		/// </summary>
		/// <param name="ms"></param>
		public void ParseComposeConfig(MemoryStream ms)
		{
			// Layout: an int32 count, then three int32 ids per recipe. GetComposeData treats id1
			// and id2 as the two inputs and id3 as the result.
			int composeCount = ParseUtil.ReadInt32(ms);
			composeConfig = new ComposeData[composeCount];
			for (int i = 0; i < composeCount; i++)
			{
				ComposeData composeData = new ComposeData();
				composeData.id1 = ParseUtil.ReadInt32(ms);
				composeData.id2 = ParseUtil.ReadInt32(ms);
				composeData.id3 = ParseUtil.ReadInt32(ms);
				composeConfig[i] = composeData;
			}
		}

		/// <summary>
		/// 收集箱配置解析
		/// </summary>
		/// <param name="ms"></param>
		public void ParseStorageBoxConfig(MemoryStream ms)
		{
			// Layout: an int32 count, then id, width and item id as int32 values for each box.
			int boxCount = ParseUtil.ReadInt32(ms);
			storageBoxConfig = new StorageBoxData[boxCount];
			for (int i = 0; i < boxCount; i++)
			{
				StorageBoxData boxData = new StorageBoxData();
				boxData.id = ParseUtil.ReadInt32(ms);
				boxData.width = ParseUtil.ReadInt32(ms);
				boxData.itemId = ParseUtil.ReadInt32(ms);
				storageBoxConfig[i] = boxData;
			}
		}

		/// <summary>
		/// 获取物件可合成物件ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public List<ComposeData> GetComposeData(int id)
		{
			// Returns a new list on each call, possibly empty. For each recipe that has the id as
			// either input, a new ComposeData holds the other input in id1 and the result in id3,
			// and id2 is left at its default. Example: recipe (5, 8, 12) queried with 8 yields
			// {id1 = 5, id3 = 12}, and queried with 5 yields {id1 = 8, id3 = 12}.
			List<ComposeData> dataList = new List<ComposeData>();
			for (int i = 0; i < composeConfig.Length; i++)
			{
				// A recipe whose two inputs are both the queried id matches only this branch, so
				// it produces one entry.
				if (composeConfig[i].id1 == id)
				{
					ComposeData tempData = new ComposeData();
					tempData.id1 = composeConfig[i].id2;
					tempData.id3 = composeConfig[i].id3;
					dataList.Add(tempData);
				}
				else if (composeConfig[i].id2 == id)
				{
					ComposeData tempData = new ComposeData();
					tempData.id1 = composeConfig[i].id1;
					tempData.id3 = composeConfig[i].id3;
					dataList.Add(tempData);
				}
			}
			return dataList;
		}

		/// <summary>
		/// 物件配置解析
		/// </summary>
		/// <param name="ms"></param>
		public void ParseItemConfig(MemoryStream ms)
		{
			// Every field is read in a fixed order that must match the exported binary. Adding,
			// removing or reordering one read shifts all later reads and corrupts the rest of the
			// table.
			int itemCount = ParseUtil.ReadInt32(ms);
			itemConfig = new ItemData[itemCount];
			for (int i = 0; i < itemCount; i++)
			{
				ItemData itemData = new ItemData();
				itemData.id = ParseUtil.ReadInt32(ms);
				itemData.type = ParseUtil.ReadByte(ms);
				itemData.layer = ParseUtil.ReadByte(ms);
				itemData.name = ParseUtil.ReadString(ms);
				itemData.model = ParseUtil.ReadString(ms);
				itemData.scriptType = ParseUtil.ReadByte(ms);
				itemData.canDrag = ParseUtil.ReadBool(ms);
				itemData.dragX = ParseUtil.ReadFloat32(ms);
				itemData.dragY = ParseUtil.ReadFloat32(ms);
				itemData.normalAngle = ParseUtil.ReadInt32(ms);
				itemData.parentAngleIds = ParseUtil.ReadInt32Array(ms);
				itemData.parentAngles = ParseUtil.ReadInt32Array(ms);
				itemData.dragAngle = ParseUtil.ReadInt32(ms);
				itemData.dragAngleDir = ParseUtil.ReadBool(ms);
				// Event id strings go through GetIdArr, so "0" or an empty string becomes null and
				// GetItemEventData then skips that list.
				itemData.dragEvtIds = GetIdArr(ParseUtil.ReadString(ms));
				itemData.skin = ParseUtil.ReadString(ms);
				itemData.anim = ParseUtil.ReadString(ms);
				itemData.hadClickEvt = ParseUtil.ReadBool(ms);
				itemData.clickSound = ParseUtil.ReadStringArray(ms);
				itemData.soundType = ParseUtil.ReadByte(ms);
				itemData.clickEfc = ParseUtil.ReadString(ms);
				itemData.clickEvtIds = GetIdArr(ParseUtil.ReadString(ms));
				itemData.scale = ParseUtil.ReadFloat32(ms);
				itemData.scaleX = ParseUtil.ReadInt16(ms);
				itemData.placeTypes = ParseUtil.ReadInt32Array(ms);
				itemData.placeLayer = ParseUtil.ReadByte(ms);
				itemData.placeDist = ParseUtil.ReadFloat32(ms);
				itemData.placeIds = ParseUtil.ReadInt32Array(ms);
				itemData.destroyTypes = ParseUtil.ReadInt32Array(ms);
				// Optional "createId,createLayer" pair, e.g. "17,2" sets createId 17 and
				// createLayer 2. An empty string leaves both at their defaults.
				string createInfo = ParseUtil.ReadString(ms);
				if (!string.IsNullOrEmpty(createInfo))
				{
					string[] arr= createInfo.Split(',');
					itemData.createId = int.Parse(arr[0]);
					itemData.createLayer = byte.Parse(arr[1]);
				}
				itemData.putback = ParseUtil.ReadBool(ms);
				itemData.zDistance = ParseUtil.ReadFloat32(ms);
				itemData.eatTypes = ParseUtil.ReadInt32Array(ms);
				itemData.fatNum = ParseUtil.ReadInt32(ms);
				itemData.fatId = ParseUtil.ReadInt32(ms);
				itemData.relativeIds = ParseUtil.ReadInt32Array(ms);
				itemData.relativePoss = ParseUtil.ReadFloat32Array(ms);
				itemData.changeIds = ParseUtil.ReadInt32Array(ms);
				itemConfig[i] = itemData;
			}
		}

		/// <summary>
		/// 分解数据
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		private int[] GetIdArr(string val)
		{
			// Returns null, not an empty array, for "0" or empty input, while "3,5" gives [3,5]. A
			// non-numeric piece makes int.Parse throw.
			int[] arr = null;
			if (!val.Equals("0") && !string.IsNullOrEmpty(val))
			{
				string[] arr1 = val.Split(',');
				arr = new int[arr1.Length];
				for (int j = 0; j < arr1.Length; j++)
				{
					arr[j] = int.Parse(arr1[j]);
				}
			}
			return arr;
		}

		/// <summary>
		/// 获取物件数据
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public ItemData GetItemData(int id, bool getEvtData = true)
		{
			// Returns the shared config instance itself, or null when no item has the id. With
			// getEvtData left true it also fills that instance's event lists once through
			// GetItemEventData, so later callers see them too.
			for (int i = 0; i < itemConfig.Length; i++)
			{
				ItemData data = itemConfig[i];
				if (data.id == id)
				{
					if (getEvtData)
					{
						data = GetItemEventData(data);
					}
					return data;
				}
			}
			return null;
		}

        /// <summary>
        /// 打包场景物件存档数据
        /// </summary>
        /// <returns></returns>
        public string PackageArchiveData()
        {
            // Each placed item becomes one JSON object. x and y are stored as strings with three
            // decimals, e.g. 1.23456 becomes "1.235". The create and child index lists are written
            // as comma-joined strings only when non-empty, and ParseArchiveData reads a missing
            // key back as an empty list.
            JSONArray jArray = new JSONArray();
            for (int i = 0; i < itemArchiveData.Count; i++)
            {
                ItemArchiveData data = itemArchiveData[i];
                JSONObject jObj = new JSONObject();
                jObj["id"] = data.data.id;
                jObj["index"] = data.index;
                jObj["x"] = data.x.ToString("F3");
                jObj["y"] = data.y.ToString("F3");
                jObj["scaleX"] = data.scaleX;
                if (data.createIndexs.Count > 0)
                {
                    string createIndexs = string.Empty;
                    for (int j = 0; j < data.createIndexs.Count; j++)
                    {
                        createIndexs += data.createIndexs[j] + ",";
                    }
                    // Drops the trailing comma: [3,4] builds "3,4," and becomes "3,4". The Count
                    // check above guarantees there is a comma to remove.
                    createIndexs = createIndexs.Substring(0, createIndexs.Length - 1);
                    jObj["cIndexs"] = createIndexs;
                }
                if (data.childIndexs.Count > 0)
                {
                    string childIndexs = string.Empty;
                    for (int j = 0; j < data.childIndexs.Count; j++)
                    {
                        childIndexs += data.childIndexs[j] + ",";
                    }
                    childIndexs = childIndexs.Substring(0, childIndexs.Length - 1);
                    jObj["clIndexs"] = childIndexs;
                }
                jObj["layer"] = data.layer;
                jObj["colorR"] = data.colorR;
                jObj["colorG"] = data.colorG;
                jObj["colorB"] = data.colorB;
                jArray.Add(jObj);
            }
            return jArray.ToString();
        }

        public void AddOrigamiData(int itemId)
        {
            // Only a new id is added. Each addition immediately re-packs the whole list into
            // SaveManager's origami string.
            if (!origamiData.Contains(itemId))
            {
                origamiData.Add(itemId);
                PackageOrigamiData();
            }
        }

        public void PackageOrigamiData()
        {
            string data = string.Empty;
            for (int i = 0; i < origamiData.Count; i++)
            {
                data += origamiData[i] + ",";
            }
            // The guard is needed because Substring with length -1 would throw on an empty list.
            // An empty list stores an empty string.
            if (data.Length > 0)
            {
                data = data.Substring(0, data.Length - 1);
            }
            SaveManager.Instance.origamiArchive = data;
        }

        /// <summary>
        /// 解析场景物件存档数据
        /// </summary>
        public void ParseArchiveData(int mapId)
        {
            // Both lists are cleared first, so the result reflects only the current save strings.
            // A missing map archive leaves itemArchiveData empty.
            itemArchiveData.Clear();
            origamiData.Clear();
            string data = SaveManager.Instance.origamiArchive;
            // Duplicate ids in the saved origami string are dropped as they are read.
            if (!string.IsNullOrEmpty(data))
            {
                string[] origami = data.Split(',');
                for (int i = 0; i < origami.Length; i++)
                {
                    int temp = int.Parse(origami[i]);
                    if (!origamiData.Contains(temp))
                    {
                        origamiData.Add(temp);
                    }
                }
            }

            data =SaveManager.Instance.GetMapArchive();
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            // Any exception while reading the JSON is caught and logged once, and it ends the
            // loop. Entries added before the failure stay in itemArchiveData.
            try
            {
                JSONArray jArray = JSONNode.Parse(data).AsArray;
                for (int i = 0; i < jArray.Count; i++)
                {
                    JSONObject jObj = jArray[i].AsObject;
                    string createIndex = jObj["cIndexs"];
                    List<int> createList = new List<int>();
                    if (!string.IsNullOrEmpty(createIndex))
                    {
                        string[] createArr = createIndex.Split(',');
                        for (int j = 0; j < createArr.Length; j++)
                        {
                            int temp = 0;
                            // Pieces that are not integers are skipped instead of failing the
                            // whole entry.
                            if(int.TryParse(createArr[j], out temp))
                            {
                                createList.Add(temp);
                            }
                        }
                    }
                    string childIndex = jObj["clIndexs"];
                    List<int> childList = new List<int>();
                    if (!string.IsNullOrEmpty(childIndex))
                    {
                        string[] childArr = childIndex.Split(',');
                        for (int j = 0; j < childArr.Length; j++)
                        {
                            int temp = 0;
                            if (int.TryParse(childArr[j], out temp))
                            {
                                childList.Add(temp);
                            }
                        }
                    }
                    // Uses GetItemData with event resolution, so ParseItemConfig and
                    // ParseEventConfig must have run. An id missing from the config is logged and
                    // its entry skipped.
                    ItemData itemData = GetItemData((int)jObj["id"]);
                    if (itemData == null)
                    {
                        Trace.LogError("ID为" + (string)jObj["id"] + "的物件不存在！");
                        continue;
                    }
                    // The saved layer is passed through as stored. NewItemArchiveData falls back
                    // to the item's configured layer when this value is negative.
                    ItemArchiveData archiveData = NewItemArchiveData(
                        itemData,
                        (int)jObj["index"],
                        (float)jObj["x"],
                        (float)jObj["y"],
                        (int)jObj["scaleX"],
                        (int)jObj["layer"],
                        jObj["skin"],
                        jObj["anim"],
                        createList,
                        childList,
                        (byte)(int)jObj["colorR"],
                        (byte)(int)jObj["colorG"],
                        (byte)(int)jObj["colorB"]);
                    itemArchiveData.Add(archiveData);
                }
            }
            catch
            {
                Trace.LogError("存档数据异常");
            }
        }

        /// <summary>
        /// 获取物件点击事件
        /// </summary>
        /// <param name="itemData"></param>
        /// <returns></returns>
        public ItemData GetItemEventData(ItemData itemData)
        {
            // Each id list is resolved only while its EventData list is still null, so the work
            // happens once per config item and the results are cached on that shared ItemData.
            // Click ids must refer to type 1 events and drag ids to type 2 events. Ids of the
            // wrong type and unknown ids are logged and left out, so a list can end up shorter
            // than its ids, or empty.
            if (itemData.clickEvtIds != null && itemData.clickEvts == null)
            {
                itemData.clickEvts = new List<EventData>();
                for (int i = 0; i < itemData.clickEvtIds.Length; i++)
                {
                    EventData eventData = GetEventData(itemData.clickEvtIds[i]);
                    if (eventData != null)
                    {
                        if (eventData.type == 1)
                        {
                            itemData.clickEvts.Add(eventData);
                        }
                        else
                        {
                            Trace.LogError("配置错误：物件ID" + itemData.id + " 事件ID" + itemData.clickEvtIds[i]);
                        }
                    }
                    else
                    {
                        Trace.LogError("找不到相关的事件配置：物件ID" + itemData.id + " 事件ID" + itemData.clickEvtIds[i]);
                    }
                }
            }
            if (itemData.dragEvtIds != null && itemData.dragEvts == null)
            {
                itemData.dragEvts = new List<EventData>();
                for (int i = 0; i < itemData.dragEvtIds.Length; i++)
                {
                    EventData eventData = GetEventData(itemData.dragEvtIds[i]);
                    if (eventData != null)
                    {
                        if (eventData.type == 2)
                        {
                            itemData.dragEvts.Add(eventData);
                        }
                        else
                        {
                            Trace.LogError("配置错误：物件ID" + itemData.id + " 事件ID" + itemData.dragEvtIds[i]);
                        }
                    }
                    else
                    {
                        Trace.LogError("找不到相关的事件配置：物件ID" + itemData.id + " 事件ID" + itemData.dragEvtIds[i]);
                    }
                }
            }
            return itemData;
        }

		/// <summary>
		/// 获取物件存档数据
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ItemArchiveData GetItemArchiveData(int index)
        {
            // Matches on the stored index field, not on the list position, and returns the first
            // match or null.
            for (int i = 0; i < itemArchiveData.Count; i++)
            {
                ItemArchiveData data = itemArchiveData[i];
                if (data.index == index)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取事件配置
        /// </summary>
        /// <returns>The event data.</returns>
        /// <param name="id">Identifier.</param>
        public EventData GetEventData(int id)
        {
            // Linear search over eventConfig, which ParseEventConfig must already have filled.
            // Returns the shared instance, or null.
            for (int i = 0; i < eventConfig.Length; i++)
            {
                if(eventConfig[i].id == id)
                {
                    return eventConfig[i];
                }
            }
            return null;
        }

		/// <summary>
		/// 获取存档数据实例
		/// </summary>
		/// <param name="data"></param>
		/// <param name="index"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="scaleX"></param>
		/// <returns></returns>
		public ItemArchiveData NewItemArchiveData(ItemData data, int index, float x, float y, int scaleX, int layer, string skin, string anim, List<int> createIndexs, List<int> childIndexs, byte colorR, byte colorG, byte colorB)
        {
			ItemArchiveData archiveData = new ItemArchiveData();
            archiveData.data = data;
            archiveData.index = index;
            archiveData.x = x;
            archiveData.y = y;
            archiveData.scaleX = scaleX;
            // A negative layer means "use the configured one", e.g. -1 with data.layer 3 gives 3.
            if (layer < 0)
            {
                archiveData.layer = data.layer;
            }
            else
            {
                archiveData.layer = layer;
            }
            // The lists are stored by reference, so later changes the caller makes to them show up
            // in the archive entry.
            archiveData.createIndexs = createIndexs;
            archiveData.childIndexs = childIndexs;
            archiveData.colorR = colorR;
            archiveData.colorG = colorG;
            archiveData.colorB = colorB;
            return archiveData;
		}
    }
}
