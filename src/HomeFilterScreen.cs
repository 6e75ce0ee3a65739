/*
 * Declares an empty view type that adds nothing to its View base.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

public class HomeFilterScreen : View {
}
