using UnityEngine;

namespace BasicScript.Component
{
    /// <summary>
    /// Press animation for a UI button: ZoomIn grows it to the pressed scale and ZoomOut shrinks it
    /// back to the resting scale, by 1 scale unit per second.
    /// </summary>
    public class ButtonObject : MonoBehaviour
    {
        private const float SPEED = 1f;
        private float pressedScale = 1f;
        private float restScale = 1f;
        private float targetScale;
        private bool isZooming;

        /// <summary>
        /// Sets the pressed (large) and resting scales.
        /// </summary>
        public void InitParams(float pressedScale, float restScale)
        {
            this.pressedScale = pressedScale;
            this.restScale = restScale;
        }

        public void ZoomIn()
        {
            targetScale = pressedScale;
            isZooming = true;
        }

        public void ZoomOut()
        {
            targetScale = restScale;
            isZooming = true;
        }

        private void Update()
        {
            if (!isZooming)
            {
                return;
            }
            float curScale = transform.localScale.x;
            float step = Time.deltaTime * SPEED;
            if (Mathf.Abs(targetScale - curScale) <= step)
            {
                curScale = targetScale;
                isZooming = false;
            }
            else
            {
                curScale += curScale < targetScale ? step : -step;
            }
            transform.localScale = new Vector3(curScale, curScale, transform.localScale.z);
        }
    }
}
