// Stand-in for UnityEngine.AsyncOperation (Unity engine): the handle of a background operation; every operation of
// the stand-in (Resources.UnloadUnusedAssets) completes at once, so it is done when handed out.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;

        public bool isDone => true;
        public float progress => 1f;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        /// Handlers added to a finished operation run at once, as Unity runs them on the next frame at the latest.
        public event Action<AsyncOperation> completed
        {
            add
            {
                completedHandlers += value;
                value?.Invoke(this);
            }
            remove
            {
                completedHandlers -= value;
            }
        }
    }
}
