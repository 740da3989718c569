// Stand-in for the Tenjin attribution SDK: records each connect with its API key.
using System.Collections.Generic;
using UnityEngine;

public static class Tenjin
{
	public static readonly List<string> Log = new List<string>();

	static Tenjin()
	{
		Host.Resetting += () => Log.Clear();
	}

	public static BaseTenjin getInstance(string apiKey)
	{
		return new BaseTenjin(apiKey);
	}
}

public class BaseTenjin
{
	readonly string _ApiKey;

	public BaseTenjin(string apiKey)
	{
		_ApiKey = apiKey;
	}

	public void Connect() { Tenjin.Log.Add("Connect " + _ApiKey); }
}
