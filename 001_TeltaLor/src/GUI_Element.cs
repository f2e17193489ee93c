/// <summary>
/// Contract for objects that expose one parameterless OnGUI_Unique entry point.
/// </summary>
public interface GUI_Element
{
	void OnGUI_Unique();
}
