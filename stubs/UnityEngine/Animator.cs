// Stand-in for UnityEngine.Animator: state only (the state last played); nothing is animated.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private string m_StateName = "";

        public void Play(string stateName) => m_StateName = stateName;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_StateName);
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name) => m_Name = name;

        public bool IsName(string name) => m_Name == name;
    }
}
