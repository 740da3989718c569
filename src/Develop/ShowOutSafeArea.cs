/*
 * Empty MonoBehaviour with no members; attaching it has no effect on the object.
 */
using UnityEngine;

namespace UnityGame.Develop
{
	public class ShowOutSafeArea : MonoBehaviour
	{
	}
}
