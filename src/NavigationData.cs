/*
 * An asset describing one navigation category: its enum value, the View type it launches and the
 * names of screens belonging to it. Unity cannot serialize System.Type, so the launched screen is
 * stored as an assembly-qualified name and converted in the property. The inspector attributes
 * limit both choices to the lists that GetScreenTypes and GetScreenTypesAsStrings build by
 * reflection.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Object = UnityEngine.Object;
using Inspector;

[CreateAssetMenu]
public class NavigationData : ScriptableObject
{
    public enum ENavCategory
    {
        NONE,
        COLLECTION,
        HOME,
        PROFILE,
        SCAN,
        WISHLIST,
    }

    [SerializeField]
    private ENavCategory category;
    public ENavCategory Category
    {
        get
        {
            return category;
        }
    }

    [SerializeField, HideInInspector]
    string launchedScreen;

    [Inspect(2), Restrict("GetScreenTypes"), Expandable(false)]
    public System.Type LaunchedScreen
    {
        get
        {
            if (String.IsNullOrEmpty(launchedScreen)) return null;
            // Type.GetType returns null when the stored name no longer resolves, such as after a
            // type is renamed.
            return System.Type.GetType(launchedScreen);
        }
        private set
        {
            if (value == null) launchedScreen = string.Empty;
            else launchedScreen = value.AssemblyQualifiedName;
        }
    }

    [SerializeField, Inspect(2), Restrict("GetScreenTypesAsStrings"), Expandable(false)]
    List<string> screensFromThisCategory = new List<string>();
    public List<string> ScreensFromThisCategory
    {
        get
        {
            return screensFromThisCategory;
        }
    }

    IList GetScreenTypes() 
    {
        // The leading null lets the inspector offer "no screen" as a choice.
        var availableScreenTypes = new List<System.Type> { null };

        foreach (var currentAssembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            // IsAssignableFrom also accepts UI.View itself and any abstract subclasses found in
            // every loaded assembly.
            availableScreenTypes.AddRange(currentAssembly.GetTypes().Where(x => typeof(UI.View).IsAssignableFrom(x)));
        }

        return availableScreenTypes;
    }

    IList GetScreenTypesAsStrings()
    {
        var availableScreenTypes = new List<string> { null };

        foreach (var currentAssembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            availableScreenTypes.AddRange(from x in currentAssembly.GetTypes()
                                          where typeof(UI.View).IsAssignableFrom(x)
                                          select x.AssemblyQualifiedName);
        }

        return availableScreenTypes;
    }
}
