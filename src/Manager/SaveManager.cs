using UnityEngine;

namespace Game.Manager {

    /// <summary>
    /// Thin wrapper over PlayerPrefs. Every getter returns the PlayerPrefs default (0, 0f or an
    /// empty string) when its key was never written, so a fresh install reads as all flags off and
    /// no saved map.
    /// </summary>
    public class SaveManager : Game.Core.Singleton<SaveManager> {
        private const string IS_SET_CAMERA_POSITION = "isSetCameraPosition";
        /// <summary>
        /// The key text is what existing saves are stored under; renaming the string
        /// would orphan previously saved camera positions.
        /// </summary>
        private const string CAMERA_POSITION = "cameraPosition";
        private const string MAP = "map";
        private const string IS_OPEN_ORIGAMI = "isOpenOrigami";
        private const string IS_UNLOCK_PUZZLE = "is_unlock_puzzle";

        /// <summary>
        /// 折纸存档
        /// </summary>
        public string origamiArchive {
            get { return GetString("origamiArchive"); }
            set { SaveString("origamiArchive", value); }
        }

        /// <summary>
        ///摄像机位置是否设置
        /// </summary>
        public bool isSetCameraPosition {
            // Any nonzero stored value counts as true, not just 1.
            get { return GetInt(IS_SET_CAMERA_POSITION) == 0 ? false : true; }
            set {
                SaveInt(IS_SET_CAMERA_POSITION, value ? 1 : 0);
            }
        }

        /// <summary>
        /// 摄像机位置
        /// </summary>
        public float cameraPosition {
            // An unset key reads as 0f, which cannot be told apart from a real position of 0;
            // check isSetCameraPosition first.
            get { return GetFloat(CAMERA_POSITION); }
            set {
                SaveFloat(CAMERA_POSITION, value);
                // Writing the position always raises the flag, so the flag stays true once any
                // position has been saved.
                isSetCameraPosition = true;
            }
        }

        /// <summary>
        /// 是否开启折纸
        /// </summary>
        public bool isOpenOrigami {
            get { return GetInt(IS_OPEN_ORIGAMI) == 0 ? false : true; }
            set { SaveInt(IS_OPEN_ORIGAMI, value ? 1 : 0); }
        }

        /// <summary>
        /// 获取地图存档
        /// </summary>
        /// <returns></returns>
        public string GetMapArchive() {
            return GetString(MAP);
        }

        /// <summary>
        /// 保存地图存档
        /// </summary>
        /// <param name="data"></param>
        public void SetMapArchive(string data) {
            SaveString(MAP, data);
        }

        /// <summary>
        /// Stored under its own key string, which differs in style from the others.
        /// </summary>
        public bool isUnlockPuzzle {
            get { return GetInt(IS_UNLOCK_PUZZLE) == 0 ? false : true; }
            set {
                SaveInt(IS_UNLOCK_PUZZLE, value ? 1 : 0);
            }
        }

        /// <summary>
        /// 清空存档
        /// </summary>
        public void ClearArchive() {
            // Only these four keys are removed; origamiArchive and the puzzle unlock flag survive
            // a clear.
            PlayerPrefs.DeleteKey(CAMERA_POSITION);
            PlayerPrefs.DeleteKey(MAP);
            PlayerPrefs.DeleteKey(IS_OPEN_ORIGAMI);
            PlayerPrefs.DeleteKey(IS_SET_CAMERA_POSITION);
        }

        /// <summary>
        /// 保存Int数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public void SaveInt(string key, int val) {
            PlayerPrefs.SetInt(key, val);
        }

        /// <summary>
        /// 获取Int数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetInt(string key) {
            return PlayerPrefs.GetInt(key);
        }

        /// <summary>
        /// 保存float数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public void SaveFloat(string key, float val) {
            PlayerPrefs.SetFloat(key, val);
        }

        /// <summary>
        /// 获取float数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public float GetFloat(string key) {
            return PlayerPrefs.GetFloat(key);
        }

        /// <summary>
        /// 保存string数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public void SaveString(string key, string val) {
            PlayerPrefs.SetString(key, val);
        }

        /// <summary>
        /// 获取sting数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetString(string key) {
            return PlayerPrefs.GetString(key);
        }

    }
}
