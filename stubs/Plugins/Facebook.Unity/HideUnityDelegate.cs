// Stand-in for the Facebook SDK's HideUnityDelegate: called when the SDK covers or uncovers the app.
namespace Facebook.Unity
{
    public delegate void HideUnityDelegate(bool isUnityShown);
}
