// Stand-in for Unity's Animator (UnityEngine): the game only switches it on and off.
namespace UnityEngine
{
	public class Animator : Behaviour { }
}
