// Stand-in for UnityEngine.AsyncOperation: a coroutine that yields it resumes once isDone; completed
// is raised on the frame loop when it finishes (at once for a handler added after that).
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_Completed;

        public bool isDone { get; internal set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove => m_Completed -= value;
        }

        internal void Complete()
        {
            isDone = true;
            m_Completed?.Invoke(this);
        }
    }
}
