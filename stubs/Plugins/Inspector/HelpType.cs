// Stand-in for the Advanced Inspector plug-in's HelpType: the kinds of inspector help box; no runtime behaviour.
namespace Inspector
{
    public enum HelpType
    {
        None,
        Info,
        Warning,
        Error
    }
}
