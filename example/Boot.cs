using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Debuger;
using Game.Component.Item;

namespace Example
{
    /// <summary>
    /// The boot scenes: the objects the Unity player would load from them, made through the stand-in.
    /// The tests use them too.
    /// </summary>
    public static class Boot
    {
        /// <summary>
        /// Screen size the start uses.
        /// </summary>
        public const int WIDTH = 1280;
        public const int HEIGHT = 720;

        /// <summary>
        /// The game scene: Main Camera, Light, Canvas (UICamera, UILayer, BlackMask), EventSystem and the
        /// object holding Client and FPSDisplayer. Client starts on the next frame.
        /// </summary>
        public static void GameScene()
        {
            Engine.SetScreen(WIDTH, HEIGHT);

            MainCamera();

            GameObject light = new GameObject("Light");
            light.AddComponent<Light>();

            // Screen space - camera: the canvas rect is the screen, scaled to fill its camera's view.
            GameObject canvas = new GameObject("Canvas");
            RectTransform canvasRect = canvas.AddComponent<RectTransform>();
            canvasRect.sizeDelta = new Vector2(WIDTH, HEIGHT);
            canvasRect.localScale = Vector3.one * (10f / HEIGHT);
            canvas.layer = 5;
            canvas.AddComponent<GraphicRaycaster>();

            GameObject uiCamera = new GameObject("UICamera");
            uiCamera.transform.SetParent(canvas.transform, false);
            uiCamera.transform.position = canvas.transform.position + new Vector3(0, 0, -10);
            Camera camera = uiCamera.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5;

            UIChild(canvas, "UILayer");
            GameObject blackMask = UIChild(canvas, "BlackMask");
            blackMask.AddComponent<Image>().color = Color.black;
            blackMask.SetActive(false);

            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();

            GameObject client = new GameObject("Client");
            client.AddComponent<Client>();
            client.AddComponent<FPSDisplayer>();
        }

        /// <summary>
        /// The map-editor scene: a main camera with MapEditor, an object with DragObj and a collider,
        /// and FPSDisplayer.
        /// </summary>
        public static void EditorScene()
        {
            Engine.SetScreen(WIDTH, HEIGHT);

            MainCamera().AddComponent<MapEditor>();

            GameObject drag = new GameObject("DragObj");
            drag.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            drag.AddComponent<DragObj>();

            GameObject fps = new GameObject("FPSDisplayer");
            fps.AddComponent<FPSDisplayer>();
        }

        /// <summary>
        /// Orthographic camera tagged MainCamera at z -10.
        /// </summary>
        private static GameObject MainCamera()
        {
            GameObject go = new GameObject("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5;
            return go;
        }

        /// <summary>
        /// Full-size rect child of the canvas.
        /// </summary>
        private static GameObject UIChild(GameObject canvas, string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(WIDTH, HEIGHT);
            go.transform.SetParent(canvas.transform, false);
            go.layer = 5;
            return go;
        }
    }
}
