using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// The Logic Manager singleton that handles the Logic System for the game.
    /// </summary>
    [AdvancedInspector]
    public class GlobalManager : Manager<GlobalManager>
    {
		[Inspect]
		public LogicActor[] globalActors;
    
		public static LogicActor[] GlobalActors
		{
			get
			{	// Helpful when running unit tests.
                if (Instance == null)
                {
                    Universe.EditorLoad(typeof(GlobalManager));
                }

				return Instance.globalActors;
			}
		}
	}
}
