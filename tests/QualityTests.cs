// Quality: QualityManager, started by Universe, its selector, and a GameObjectQualityReference following it.
using System.Reflection;
using UnityEngine;
using Xunit;

public class QualityTests
{
    public class CountingSelector : QualitySelector
    {
        public int inits;

        public override void Init()
        {
            inits++;
        }
    }

    /// <summary>
    /// Builds a GameObjectRef and sets its private path field, which is declared on
    /// UWeakReference&lt;GameObject&gt;, by reflection. This matches how a serialized scene holds
    /// the reference, and the asserts below read the object back through that path.
    /// </summary>
    private static GameObjectRef Ref(string path)
    {
        GameObjectRef reference = new GameObjectRef();
        typeof(UWeakReference<GameObject>).GetField("path", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(reference, path);
        return reference;
    }

    [Fact]
    public void SwitchingTheCategoryRaisesTheEventAndTheReferenceGivesThatCategorysObjectOrItsDefault()
    {
        Harness.Boot("http://127.0.0.1:1");
        QualityManager manager = Manager<QualityManager>.Instance;
        CountingSelector selector = new GameObject("selector").AddComponent<CountingSelector>();
        manager.qualitySelector = selector;
        Engine.Step(Harness.Frame);
        // One frame after the selector is assigned, the manager has initialised it exactly once.
        Assert.Equal(1, selector.inits);

        // As the scene's inspector would fill it: a default and an object for the Good category.
        GameObjectQualityReference reference = new GameObjectQualityReference();
        // serializedReferences is private, so its Add(key, value) method is looked up on the
        // field's own type and invoked by reflection. This lets the test avoid naming that type.
        FieldInfo byCategory = typeof(GameObjectQualityReference).GetField("serializedReferences", BindingFlags.Instance | BindingFlags.NonPublic);
        byCategory.FieldType.GetMethod("Add").Invoke(byCategory.GetValue(reference), new object[] { QualityManager.Category.Good, Ref("Quality/Good/Animator") });
        typeof(GameObjectQualityReference).GetField("defaultReference", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(reference, Ref("Quality/Default/Camera"));
        // Good has not been selected yet, so the reference resolves to its default path.
        Assert.Equal("Camera", reference.Object.name);

        int changes = 0;
        manager.OnQualityChanged += () => changes++;
        // Good is set twice, but OnQualityChanged is raised only once, so the event fires only on
        // an actual change. Good maps to Unity quality level 3.
        manager.SetQualityLevel(QualityManager.Category.Good);
        manager.SetQualityLevel(QualityManager.Category.Good);
        Assert.Equal(1, changes);
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.Equal("Animator", reference.Object.name);

        // The stand-in has four quality levels, so Beautiful (4) is not one of them.
        manager.SetQualityLevel(QualityManager.Category.Beautiful);
        // When the level is not available, the category stays Good and no event is raised.
        Assert.Equal(QualityManager.Category.Good, manager.CurrentCategory);
        Assert.Equal(1, changes);
    }
}
