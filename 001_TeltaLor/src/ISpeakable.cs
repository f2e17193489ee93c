/// <summary>
/// Contract for anything that accepts a line of text through Declare.
/// </summary>
public interface ISpeakable
{
	void Declare(string txt);
}
