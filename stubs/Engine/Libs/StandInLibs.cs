// Stand-in specific: resets the outside-library stand-ins in Libs/ (tweens, pending billing answers)
// when the engine loop is reset. EngineLoop.Reset may call ResetAll; otherwise CheckForReset notices
// the reset by Time.frameCount going back.
namespace UnityEngine
{
    internal static class StandInLibs
    {
        static int lastFrame;

        internal static void ResetAll()
        {
            DropState();
            DG.Tweening.DOTween.defaultEaseType = DG.Tweening.Ease.OutQuad;
            UnityEngine.Purchasing.StandInBilling.PayNextPurchase = false;
        }

        internal static void CheckForReset()
        {
            if (Time.frameCount < lastFrame)
            {
                DropState();
            }
            lastFrame = Time.frameCount;
        }

        static void DropState()
        {
            DG.Tweening.DOTween.ResetAll();
            UnityEngine.Purchasing.StandInBilling.DropPending();
            lastFrame = Time.frameCount;
        }
    }
}
