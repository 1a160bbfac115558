// Stand-in for UnityEngine.WaitForSecondsRealtime: makes a coroutine wait for unscaled time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double waitUntil = -1;

        internal float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0)
                {
                    waitUntil = Time.realtimeD + waitTime;
                }
                // Ends up to 1e-6 s early; Unity compares with the end time strictly.
                if (Time.realtimeD + 1e-6 < waitUntil)
                {
                    return true;
                }
                waitUntil = -1;
                return false;
            }
        }

        public override void Reset()
        {
            waitUntil = -1;
        }
    }
}
