/*
 * Defines a prompt view that adds no behaviour to its View base.
 */
using UI;

public class InformPrompt : View {
}
