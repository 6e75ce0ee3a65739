// Stand-in for UnityEngine.Animator's CrossFade and GetNextAnimatorStateInfo (kept apart from Animator.cs): the fade
// starts the state at once, as the controller-less Animator settles every transition, so there is never a next state.
namespace UnityEngine
{
    public static class AnimatorFade
    {
        public static void CrossFade(this Animator animator, string stateName, float transitionDuration)
        {
            animator.Play(stateName);
        }

        public static NextStateInfo GetNextAnimatorStateInfo(this Animator animator, int layerIndex)
        {
            return new NextStateInfo();
        }
    }

    /// <summary>The state an animator moves to in a transition: none, so it answers to no name.</summary>
    public struct NextStateInfo
    {
        public bool IsName(string name)
        {
            return false;
        }
    }
}
