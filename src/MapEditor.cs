/*
 * Pans the main camera across the scene with the arrow keys, once per frame. It moves at 2 world
 * units per second, scaled by the frame time.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapEditor : MonoBehaviour
{
    /// <summary>
    /// 障碍物体
    /// </summary>
    public GameObject obstacleDemo;

    private Transform obstaclesTrans;

    /// <summary>
    /// 鼠标按下时的位置
    /// </summary>
    private Vector3 downPos;

    /// <summary>
    /// 鼠标抬起时的位置
    /// </summary>
    private Vector3 upPos;

    /// <summary>
    /// 操作类型1：写入 2：擦除
    /// </summary>
    private int opType = 1;

    private Dictionary<string, GameObject> obstacles;

    void Start()
    {
    }

    void Update()
    {
        // The else-if chain moves the camera along one axis per frame. When several keys are held,
        // Left wins over Right, then Up, then Down. At a 0.02 s frame, each step moves the camera
        // 0.04 units.
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            Camera.main.transform.position -= new Vector3(2 * Time.deltaTime, 0, 0);
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            Camera.main.transform.position += new Vector3(2 * Time.deltaTime, 0, 0);
        }
        else if (Input.GetKey(KeyCode.UpArrow))
        {
            Camera.main.transform.position += new Vector3(0, 2 * Time.deltaTime, 0);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            Camera.main.transform.position -= new Vector3(0, 2 * Time.deltaTime, 0);
        }
    }
}
