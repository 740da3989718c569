/*
 * Each GetID call returns the next integer, starting at 1.
 */
using UnityEngine;

namespace UnityGame.App.Manager
{
	public class IdentificationManager : MonoBehaviour, IID
	{
		private int Id;

		void Start()
		{
			Id = 0;
		}

		public int GetID()
		{
		 return Id += 1;
		}
	}
}
