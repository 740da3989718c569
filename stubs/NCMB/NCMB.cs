// Stand-in for the NIFTY Cloud mBaaS (NCMB) SDK: classes are read from one JSON file per class in a local folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace NCMB
{
	public class NCMBSettings : MonoBehaviour
	{
		public static bool _isInitialized;
		// Stand-in only: the folder holding <className>.json, each a JSON array of objects.
		public static string DataFolder = DefaultFolder;
		static string DefaultFolder => Path.Combine(AppContext.BaseDirectory, "NCMB");

		static NCMBSettings()
		{
			Host.Resetting += () =>
			{
				_isInitialized = false;
				DataFolder = DefaultFolder;
			};
		}

		void Awake()
		{
			// This only sets the flag; the SDK's own Awake also initializes itself with the
			// application and client keys.
			_isInitialized = true;
		}
	}

	public class NCMBException : Exception
	{
		public NCMBException(string message) : base(message) { }
	}

	public class NCMBObject
	{
		readonly Dictionary<string, object> _Fields = new Dictionary<string, object>();

		/// <summary>
		/// The class name is discarded here, unlike the SDK's NCMBObject, which keeps it.
		/// </summary>
		public NCMBObject(string className)
		{
		}

		// A missing key throws KeyNotFoundException.
		public object this[string key]
		{
			get { return _Fields[key]; }
			set { _Fields[key] = value; }
		}
	}

	public delegate void NCMBQueryCallback<T>(List<T> objects, NCMBException error);

	public class NCMBQuery<T> where T : NCMBObject
	{
		readonly string _ClassName;

		public NCMBQuery(string className)
		{
			_ClassName = className;
		}

		// Answers at once, before returning.
		public void FindAsync(NCMBQueryCallback<T> callback)
		{
			var path = Path.Combine(NCMBSettings.DataFolder, _ClassName + ".json");
			var list = new List<T>();
			try
			{
				using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
				{
					foreach (var item in doc.RootElement.EnumerateArray())
					{
						var obj = new NCMBObject(_ClassName);
						foreach (var field in item.EnumerateObject())
						{
							obj[field.Name] = ToValue(field.Value);
						}
						list.Add((T)obj);
					}
				}
			}
			catch (Exception e) when (e is IOException || e is JsonException || e is InvalidOperationException)
			{
				callback(new List<T>(), new NCMBException(e.Message));
				return;
			}
			callback(list, null);
		}

		static object ToValue(JsonElement v)
		{
			switch (v.ValueKind)
			{
				case JsonValueKind.String: return v.GetString();
				case JsonValueKind.Number: return v.TryGetInt64(out var l) ? (object)l : v.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Null: return null;
				default: return v.GetRawText();
			}
		}
	}
}
