/*
 * Four player classes in TeltaLor, with Aventurier as the zero default.
 */
namespace TeltaLor
{
public enum PlayerClassType
{
	Aventurier,
	Erudit,
	Reporter,
	Technophile
};
}
