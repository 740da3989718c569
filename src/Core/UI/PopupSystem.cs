using System;
using UniRx;
using UnityGame.Utility;

namespace UnityGame.Core.UI
{
	/// <summary>
	/// ポップアップを型名で開く。名前の合った UIBase が StreamPopup を受けて開く。
	/// </summary>
	public class PopupSystem : Singleton<PopupSystem>
	{
		private Subject<Param2<string, PopupParam>> _StreamPopup;

		/// <summary>
		/// (UIの型名, パラメータ) の通知
		/// </summary>
		public IObservable<Param2<string, PopupParam>> StreamPopup
		{
			get { return _StreamPopup ?? (_StreamPopup = new Subject<Param2<string, PopupParam>>()); }
		}

		/// <summary>
		/// uiTypeName のポップアップを開く。param が null なら新しく作る。渡したパラメータを返す
		/// </summary>
		public PopupParam Show(string uiTypeName, PopupParam param)
		{
			param = param ?? new PopupParam();
			_StreamPopup?.OnNext(new Param2<string, PopupParam>(uiTypeName, param));
			return param;
		}
	}
}
