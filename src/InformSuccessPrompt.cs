/*
 * Defines a success prompt view with no members beyond View.
 */
using UI;

public class InformSuccessPrompt : View {
}
