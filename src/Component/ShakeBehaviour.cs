/*
 * Bobs the object up and down between its starting local y and that y plus offset, taking time
 * seconds for each leg. Start records both ends, and Update lerps from one end to the other,
 * reversing direction each time the timer passes time.
 */
using UnityEngine;

namespace Game.Component
{
    public class ShakeBehaviour : MonoBehaviour
    {
        public float time;
        public float offset;
        private float timeSum = 0;

        private float origin;
        private float target;
        private bool isMoveUp = true;

        private void Start()
        {
            origin = transform.localPosition.y;
            // A negative offset makes the first leg go downward.
            target = origin + offset;
        }

        private void Update()
        {
            timeSum += Time.deltaTime;

            // On reversal the timer restarts at 0, so the new leg begins exactly at the end the
            // last one reached.
            if (timeSum > time)
            {
                isMoveUp = !isMoveUp;
                timeSum = 0f;
            }

            if (isMoveUp)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(origin, target, timeSum / time), transform.localPosition.z);
            }
            else
            {
                transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(target, origin, timeSum / time), transform.localPosition.z);
            }
        }
    }
}
