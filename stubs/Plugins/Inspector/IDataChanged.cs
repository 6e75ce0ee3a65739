// Stand-in for the Advanced Inspector plug-in's IDataChanged: the inspector calls DataChanged after an edit.
namespace Inspector
{
    public interface IDataChanged
    {
        event GenericEventHandler OnDataChanged;

        void DataChanged();
    }
}
