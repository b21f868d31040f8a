// Stand-in for UnityEngine.AsyncOperation: a coroutine that yields it resumes once isDone.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
