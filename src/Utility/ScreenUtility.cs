using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// 基準画面 640x1136 と今の画面の比べ
	/// </summary>
	public static class ScreenUtility
	{
		private const float BaseWidth = 640f;
		private const float BaseHeight = 1136f;
		/// 基準の縦横比 (高さ/幅)
		private const float BaseAspect = BaseHeight / BaseWidth;
		/// iPhone4 の縦横比 (960/640)
		private const float Iphone4Aspect = 1.5f;
		/// 16:9 の端末の誤差を許す
		private const float Tolerance = 0.01f;

		private static float Aspect
		{
			get { return (float)Screen.height / Screen.width; }
		}

		/// <summary>
		/// 基準より縦に長い画面 (iPhoneX など)
		/// </summary>
		public static bool IsVerticallyLong()
		{
			return Aspect > BaseAspect + Tolerance;
		}

		/// <summary>
		/// iPhone4 くらい横に広い画面 (縦横比 3:2 以下、iPad も含む)
		/// </summary>
		public static bool IsIphone4()
		{
			return Aspect <= Iphone4Aspect + Tolerance;
		}

		/// <summary>
		/// 基準の縦横比 / 今の縦横比 (縦長の画面で 1 より小さい)
		/// </summary>
		public static float ScalingAspect()
		{
			return BaseAspect / Aspect;
		}

		/// <summary>
		/// 今の縦横比 / 基準の縦横比 (縦長の画面で 1 より大きい)
		/// </summary>
		public static float InverseScalingAspect()
		{
			return Aspect / BaseAspect;
		}

		/// <summary>
		/// 画面のピクセル数を、幅 640 の基準画面での長さにする
		/// </summary>
		public static float ScalingWidth(float pixel)
		{
			return pixel * BaseWidth / Screen.width;
		}

		/// <summary>
		/// ScalingWidth の整数版 (四捨五入)
		/// </summary>
		public static int ScalingWidthRounded(int pixel)
		{
			return Mathf.RoundToInt(ScalingWidth(pixel));
		}

		/// <summary>
		/// 基準の高さ 1 あたりの画面のピクセル数
		/// </summary>
		public static float GetDensity()
		{
			return Screen.height / BaseHeight;
		}
	}
}
