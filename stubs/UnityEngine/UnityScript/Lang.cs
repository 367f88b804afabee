// Stand-in for the engine's UnityScript.Lang namespace, which GuiTextScript imports and does not use.
namespace UnityScript.Lang
{
	public static class Extensions { }
}
