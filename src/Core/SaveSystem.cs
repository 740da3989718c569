/*
 * Keeps app data in one file: Save turns the derived class's data into JSON, encrypts it with
 * AES-128 in CBC mode and writes it; Load runs once, from Awake or from the first Instance lookup,
 * whichever comes first, decrypts the file, hands the JSON to the derived class, then calls
 * CompletedLoad.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

namespace UnityGame.Core
{
	/// <summary>
	/// セーブの管理。_AppData を JSON にして AES(128bit, CBC) で暗号化し、
	/// persistentDataPath の一つのファイルに書く。読み込みは Awake (それより先に Instance が
	/// 参照されたときはその時点) で一度だけ行う。
	/// </summary>
	public abstract class SaveSystem : Singleton<SaveSystem>
	{
		private const string FileName = "save.dat";

		/// <summary>
		/// Guards Load so that Awake and OnInstance together read the file only once.
		/// </summary>
		private bool _IsLoaded = false;

		/// <summary>
		/// 16文字 (UTF8で16バイト) の IV と鍵。
		/// </summary>
		protected abstract string AesIV { get; }
		protected abstract string AesKey { get; }
		protected abstract SaveDataBase _AppData { get; }

		/// <summary>
		/// ファイルから復号した JSON を受け取る。
		/// </summary>
		protected abstract void LoadJson(string json);
		/// <summary>
		/// 読み込みの後に呼ばれる。ファイルが無いときも呼ばれる。
		/// </summary>
		protected abstract void CompletedLoad();
		protected abstract void CompletedSave();

		private string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		protected virtual void Awake()
		{
			Load();
		}

		protected override void OnInstance()
		{
			Load();
		}

		/// <summary>
		/// 書き込み
		/// </summary>
		public void Save()
		{
			var json = JsonMapper.ToJson(_AppData);
			// Creates the folder when it is missing; an existing folder is left as it is.
			Directory.CreateDirectory(Application.persistentDataPath);
			using (var aes = CreateAes())
			using (var encryptor = aes.CreateEncryptor())
			{
				var bytes = Encoding.UTF8.GetBytes(json);
				File.WriteAllBytes(FilePath, encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
			}
			CompletedSave();
		}

		/// <summary>
		/// 読み込み。読めないファイルは無いものとして初期データで始める。
		/// </summary>
		private void Load()
		{
			if (_IsLoaded)
			{
				return;
			}
			_IsLoaded = true;

			if (File.Exists(FilePath))
			{
				try
				{
					using (var aes = CreateAes())
					using (var decryptor = aes.CreateDecryptor())
					{
						var bytes = File.ReadAllBytes(FilePath);
						LoadJson(Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length)));
					}
				}
				catch (Exception e)
				{
					// Errors from reading, decrypting or LoadJson are only logged, and
					// CompletedLoad still follows.
					Debug.Log("save file is broken: " + e.Message);
				}
			}
			CompletedLoad();
		}

		private Aes CreateAes()
		{
			var aes = Aes.Create();
			aes.KeySize = 128;
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			// Key and IV are the UTF-8 bytes of the strings, so each must come to exactly 16 bytes
			// to fit a 128-bit key and the AES block size.
			aes.Key = Encoding.UTF8.GetBytes(AesKey);
			aes.IV = Encoding.UTF8.GetBytes(AesIV);
			return aes;
		}
	}
}
