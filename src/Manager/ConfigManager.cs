using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Game.Core;
using Game.Core.Loader;
using Game.Const;
using Game.Main.Event;
using Game.Main.Model.Scene;

namespace Game.Manager
{
    /// <summary>
    /// Loads the five config tables and parses them into SceneModel. Each table is the bundle
    /// PathConst.CONFIG + name holding one TextAsset "name.bytes" (uncompressed, ParseUtil's
    /// format). When all are in, they are parsed in a fixed order and "game.parse_config" is
    /// fired on this object.
    /// </summary>
    public class ConfigManager : Singleton<ConfigManager>
    {
        private static readonly string[] NAMES = { "item", "event", "compose", "storagebox", "origami" };
        private Dictionary<string, byte[]> tables = new Dictionary<string, byte[]>();
        private int leftNum;

        public override void Init()
        {
            tables.Clear();
            leftNum = NAMES.Length;
            for (int i = 0; i < NAMES.Length; i++)
            {
                ResourceLoader loader = new ResourceLoader(PathConst.CONFIG + NAMES[i], NAMES[i] + ".bytes");
                loader.parameters = NAMES[i];
                loader.Bind(LoadEvent.LOAD_COMPLETE, OnTableLoaded);
                loader.Bind(LoadEvent.LOAD_ERROR, OnTableError);
                loader.Load();
            }
        }

        private void OnTableLoaded(BaseEvent evt)
        {
            ResourceLoader loader = evt.sender as ResourceLoader;
            TextAsset text = loader.resource as TextAsset;
            if (text != null)
                tables[(string)loader.parameters] = text.bytes;
            else
                Trace.LogError("config table missing: " + loader.path);
            loader.Destroy();
            CheckAllLoaded();
        }

        /// <summary>
        /// A missing table is logged and skipped (the loader destroys itself afterwards).
        /// </summary>
        private void OnTableError(BaseEvent evt)
        {
            Trace.LogError("config bundle missing: " + (evt.sender as ResourceLoader).path);
            CheckAllLoaded();
        }

        private void CheckAllLoaded()
        {
            leftNum--;
            if (leftNum > 0) return;
            SceneModel model = SceneModel.Instance;
            byte[] bytes;
            if (tables.TryGetValue("item", out bytes)) model.ParseItemConfig(new MemoryStream(bytes));
            if (tables.TryGetValue("event", out bytes)) model.ParseEventConfig(new MemoryStream(bytes));
            if (tables.TryGetValue("compose", out bytes)) model.ParseComposeConfig(new MemoryStream(bytes));
            if (tables.TryGetValue("storagebox", out bytes)) model.ParseStorageBoxConfig(new MemoryStream(bytes));
            if (tables.TryGetValue("origami", out bytes)) model.ParseOrigamiConfig(new MemoryStream(bytes));
            tables.Clear();
            Fire(new BaseEvent(GameEvent.PARSE_CONFIG));
        }
    }
}
