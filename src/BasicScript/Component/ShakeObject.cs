using UnityEngine;

namespace BasicScript.Component
{
    /// <summary>
    /// One wobble of an object around z, like the other shakes in the game: it swings toward the
    /// angle at 5 times the angle per second, then turns back with 80% of the amplitude, and stops
    /// at its start rotation after the second return swing.
    /// </summary>
    public class ShakeObject : MonoBehaviour
    {
        private const float SHAKE_ANGLE = 6f;
        private bool isShake;
        private float originAngle;
        private float curAngle;
        private float shakeAngle;
        private int shakeStage;

        /// <summary>
        /// true starts one wobble from the current rotation (a wobble in progress is left running);
        /// false stops and puts the rotation back.
        /// </summary>
        public void IsShake(bool val)
        {
            if (val)
            {
                if (isShake)
                {
                    return;
                }
                originAngle = transform.localEulerAngles.z;
                curAngle = 0f;
                shakeAngle = SHAKE_ANGLE;
                shakeStage = 0;
                isShake = true;
            }
            else if (isShake)
            {
                isShake = false;
                SetAngle(0f);
            }
        }

        private void Update()
        {
            if (!isShake)
            {
                return;
            }
            curAngle += Time.deltaTime * shakeAngle * 5f;
            // At each end the target flips sign and shrinks to 80%.
            if ((shakeAngle > 0f && curAngle >= shakeAngle) || (shakeAngle < 0f && curAngle <= shakeAngle))
            {
                curAngle = shakeAngle;
                if (shakeAngle < 0f)
                {
                    shakeStage++;
                }
                shakeAngle = -shakeAngle * 0.8f;
            }
            // Two full swings done: it ends when the angle crosses zero on the way down.
            if (shakeStage == 2 && shakeAngle < 0f && curAngle <= 0f)
            {
                isShake = false;
                curAngle = 0f;
            }
            SetAngle(curAngle);
        }

        private void SetAngle(float angle)
        {
            Vector3 euler = transform.localEulerAngles;
            transform.localEulerAngles = new Vector3(euler.x, euler.y, originAngle + angle);
        }
    }
}
