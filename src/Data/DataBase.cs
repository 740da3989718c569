/*
 * Common base for the data assets; adds a name.
 */
using UnityEngine;

namespace UnityGame.Data
{
	public abstract class DataBase : ScriptableObject
	{
		public string Name;
	}
}
