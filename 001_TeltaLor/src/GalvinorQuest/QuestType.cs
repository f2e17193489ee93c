/*
 * Two quest categories in GalvinorQuest, with Main as the zero default.
 */
namespace GalvinorQuest
{
public enum QuestType
{
	Main,
	Secondary
};
}
