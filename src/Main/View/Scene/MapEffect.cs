/*
 * Animates one drifting sprite whose behaviour depends on an integer type. Types 0 and 2 glide
 * sideways at a slowing speed, fading in on one sweep and out on the next, and type 2 also spins.
 * Type 1 fades in, holds, then fades out. The owner calls Update once per frame, and whenever
 * alpha drops below zero, New respawns the sprite at a random point around the camera.
 */
using System;
using UnityEngine;

namespace Game.Main.View.Scene {
	public class MapEffect
	{
		float x;
		float y;
		float g;
		float r;
		bool isLeft;
		bool isTurnLeft;
		bool isAppear;
		float alpha;
		float waitTime;

		SpriteRenderer sprite;
		Transform transform;
		Manager.CameraManager cameraManager;
		
		int type;

		float spawnX;

		public MapEffect(Transform trans, int type)
		{
			cameraManager = Game.Core.Singleton<Game.Manager.CameraManager>.Instance;

			transform = trans;
			sprite = transform.GetComponent<SpriteRenderer>();

			this.type = type;

			New();
		}

		void New(){

			spawnX = UnityEngine.Random.Range(cameraManager.cameraTrans.position.x - cameraManager.wSize, cameraManager.cameraTrans.position.x + cameraManager.wSize);

			// For types above 1, a spawn point right of x = 23 is rejected: the sprite is left as
			// it is and Update idles for 0.5 s. Alpha is still at or below zero, so the fade-out
			// path then calls New again to reroll.
			if( type > 1 )
			{
				if( spawnX > 23)
				{
					waitTime = 0.5f;
					return;
				}
			}

			if( type == 0 )
			{
				x = NewXSpeed1();
				g = NewG1();

				// Type 0 drifts downward when spawned left of x = 23 and upward otherwise.
				if( spawnX < 23)
				{
					y = UnityEngine.Random.Range(-0.6f, -0.2f);
				}else{
					y = UnityEngine.Random.Range(0.2f, 0.6f);
				}
				
				isLeft = UnityEngine.Random.Range(0, 2) ==0;
			}else if(type == 1){
				// Type 1 uses x as a hold time in seconds, not as a speed.
				x = UnityEngine.Random.Range(0.1f, 0.5f);
			}else
			{
				x = NewXSpeed2();
				g = NewG2();
				
				y = UnityEngine.Random.Range(-0.6f, -0.2f);
				isLeft = UnityEngine.Random.Range(0, 2) ==0;
				isTurnLeft = UnityEngine.Random.Range(0, 2) ==0;
				r = UnityEngine.Random.Range(0, 360);
			}

			isAppear = true;

			alpha = 0;
			SetAlpha(alpha);
			transform.position = new Vector3(spawnX, UnityEngine.Random.Range(0, 2 *cameraManager.cameraTrans.position.y) , 0);

		}

		public void Update()
		{
			if( waitTime > 0 )
			{
				waitTime -= Time.deltaTime;
				return;
			}

			if(type == 0 || type ==2)
			{

				if(isAppear)
				{
					if(alpha < 1)
					{
						alpha += Time.deltaTime*3;
						SetAlpha(alpha);
					}
				}else{

					if( type > 1 )
					{
						alpha -= Time.deltaTime;
					}else{
						alpha -= Time.deltaTime *2;
					}
					

					if(alpha < 0)
					{
						New();
					}else{
						SetAlpha(alpha);
					}
				}

				// Speed x falls by g per second. When it reaches zero, a new speed and slowdown
				// are drawn from the type 0 ranges, the direction flips and isAppear toggles, so
				// the sweeps alternate between fading in and fading out. Example: x = 0.2 and g =
				// 0.1 stop after 2 s, having moved 0.2 units.
				if(isLeft)
				{
					transform.position += new Vector3(-x * Time.deltaTime, y* Time.deltaTime, 0);
					x -= Time.deltaTime * g;
					if(x <= 0)
					{
						x = NewXSpeed1();
						g = NewG1();

						isLeft = false;
						isAppear = !isAppear;
					}
				}else{
					transform.position += new Vector3(x * Time.deltaTime, y* Time.deltaTime, 0);
					x -= Time.deltaTime * g;
					if(x <= 0)
					{
						x = NewXSpeed1();
						g = NewG1();

						isLeft = true;
						isAppear = !isAppear;
					}
				}

				if( type == 2)
				{
					if(isTurnLeft)
					{
						r += 20 * Time.deltaTime;
					}else{
						r -= 20 * Time.deltaTime;
					}
					transform.rotation = Quaternion.Euler(0, 0, r );
				}	

			}else if( type == 1)
			{
				if(isAppear)
				{
					if(alpha < 1)
					{
						alpha += Time.deltaTime;
						SetAlpha(alpha);
					}else{
						isAppear = false;
						alpha = 1;
					}
				}else{
					// Example: x = 0.3 gives a 1 s fade-in, a 0.3 s hold and a 1 s fade-out.
					if(x > 0)
					{
						x -= Time.deltaTime;
					}else{
						alpha -= Time.deltaTime;
						if(alpha < 0)
						{
							New();
						}else{
							SetAlpha(alpha);
						}
					}
				}
			}
		}

		void SetAlpha(float alpha)
		{
			sprite.color = new Color(1f, 1f, 1f, alpha);
		}

		float NewXSpeed1()
		{
			return UnityEngine.Random.Range(0.16f, 0.26f);	
		}

		float NewXSpeed2()
		{
			return UnityEngine.Random.Range(0.2f, 0.32f);	
		}

		float NewG1()
		{
			return UnityEngine.Random.Range(0.08f, 0.14f);
		}

		float NewG2()
		{
			return UnityEngine.Random.Range(0.04f, 0.08f);
		}
	}
}
