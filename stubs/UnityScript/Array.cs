// Stands in for UnityScript's UnityScript.Lang.Array, only the type of a field in 002_part/src/Chat.cs.
namespace UnityScript.Lang
{
    public class Array { }
}
