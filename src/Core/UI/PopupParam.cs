/*
 * Carries one popup's untyped argument and its four callbacks. Each Set method returns the same
 * object so calls can be chained, and each Call method runs its callback only if one is set.
 */
using UnityEngine.Events;

namespace UnityGame.Core.UI
{
	/// <summary>
	/// ポップアップに渡すパラメータと、開閉・決定・キャンセル時のコールバック。
	/// </summary>
	public class PopupParam
	{
		private object _Param;
		private UnityAction _Open;
		private UnityAction _Close;
		private UnityAction _Decide;
		private UnityAction _Cancel;

		/// <summary>
		/// 開いた UIBase
		/// </summary>
		public UIBase UIBase { get; set; }

		public PopupParam SetParam(object param)
		{
			_Param = param;
			return this;
		}

		/// <summary>
		/// 型が違えば既定値
		/// </summary>
		public T GetParam<T>()
		{
			// The is test does no numeric conversion, so an int stored here and read as long gives
			// 0, and a null argument gives default(T).
			return _Param is T ? (T)_Param : default(T);
		}

		public PopupParam SetOpen(UnityAction cb)
		{
			_Open = cb;
			return this;
		}

		public PopupParam SetClose(UnityAction cb)
		{
			_Close = cb;
			return this;
		}

		public PopupParam SetDecide(UnityAction cb)
		{
			_Decide = cb;
			return this;
		}

		public PopupParam SetCancel(UnityAction cb)
		{
			_Cancel = cb;
			return this;
		}

		public void CallOpen() { _Open?.Invoke(); }
		public void CallClose() { _Close?.Invoke(); }
		public void CallDecide() { _Decide?.Invoke(); }
		public void CallCancel() { _Cancel?.Invoke(); }
	}
}
