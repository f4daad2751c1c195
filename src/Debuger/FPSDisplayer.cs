using UnityEngine;

namespace Game.Debuger
{
	/// <summary>
	/// Counts frames and, once per updateInterval of real time, turns the count into frames per
	/// second shown in a corner button.
	/// </summary>
	public class FPSDisplayer : MonoBehaviour
	{
		public float updateInterval = 0.5f;
		
		private double lastTime = 0;
		private int frames;
		private float fps;

        void Start()
        {
            lastTime = Time.realtimeSinceStartup;
            frames = 0;
        }

        void OnGUI()
        {
			GUI.backgroundColor = Color.black;
            GUI.Button(new Rect(-2, -2, 100, 30), "FPS：" + fps.ToString("f2"));
        }

        void Update()
        {


            ++frames;
			
			float timeNow = Time.realtimeSinceStartup;
			
			if (timeNow > lastTime + updateInterval) 
			{
				// E.g. 30 frames over 0.5 s gives 60.00; real time ignores Time.timeScale.
				fps = (float)(frames / (timeNow - lastTime));
				frames = 0;
				lastTime = timeNow;
			}
        }
	}
}
