/*
 * Shows a sprite countdown until a start time and then reports the start of play through IPlay.
 * Start opens the UI with the image hidden and waits for the first non-negative time from the
 * Standby object's stream. Each frame after that, it computes the seconds left against
 * PhotonUtility.Time and animates a new sprite when the whole second changes. At zero it closes,
 * stops updating and sets the stream to true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Core;
using UnityGame.Core.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Utility;

namespace UnityGame.App.Action.Presenter
{
    public class Countdown : UIBase, IPlay
    {
        [SerializeField]
        private Image _Image;
        [SerializeField]
        private Sprite[] _Sprites;

        /// <summary>
        /// A ReactiveProperty replays its latest value to new subscribers, so a late OnPlay
        /// subscriber still sees true after the countdown has ended.
        /// </summary>
        private ReactiveProperty<bool> _Stream = new ReactiveProperty<bool>();

        // Start is called before the first frame update
        private void Start()
        {
            // 表示用のドライバ
            var updateStream = gameObject.UpdateAsObservable();

            // 最初にスタートフラグを引っ張てくる
            GameObject.FindWithTag("Standby").GetComponent<IObservableEx<float>>().OnStream().
                Where(x => x >= 0).
                First().
                Subscribe(startTime =>
                {
                    // 表示のIDが変わったときに演出を開始するためのチェック
                    System.IDisposable disposable = null;
                    int old = -1;
                    RectTransform rect = _Image.gameObject.GetRectTransform();

                    // 表示開始
                    disposable = updateStream.Subscribe(_ =>
                    {
                        // 秒数を切り出して演出（秒から開始に）
                        float sec = startTime - PhotonUtility.Time;
                        // Floor and clamp map the remaining time to a sprite, e.g. 2.4 seconds
                        // gives index 2, and values beyond the last index or below zero are held
                        // at the ends.
                        int id = Mathf.Clamp(Mathf.FloorToInt(sec), 0, _Sprites.Length - 1);

                        // 新しい表示の場合
                        if (id != old)
                        {
                            old = id;
                            _Image.sprite = _Sprites[id];
                            _Image.SetNativeSize();
                            _Image.enabled = true;
                            rect.localScale = Vector3.one * 0.01f;

                            // 演出
                            float ratio = sec - id;
                            LeanTween.cancel(rect);
                            LeanTween.alpha(rect, 1, 0);
                            // The ratio is the fraction of the current second still left, and the
                            // step durations 0.3+0.1+0.4+0.2 sum to 1, so the whole pop and fade
                            // takes exactly ratio seconds.
                            LeanTween.scale(rect, Vector3.one * 1.1f, 0.3f * ratio).setOnComplete(__ =>
                            {
                                LeanTween.scale(rect, Vector3.one * 1f, 0.1f * ratio).setOnComplete(___ =>
                                {
                                    LeanTween.alpha(rect, 0, 0.2f * ratio).setDelay(0.4f * ratio);
                                });
                            });
                        }

                        // カウントダウンが終了値になったら終了
                        if (sec <= 0)
                        {
                            Close();
                            disposable.Dispose();
                            _Stream.Value = true;
                        }
                    });
                });

            // 初期化
            _Stream.Value = false;
            _Image.enabled = false;
            Open();
        }

        IObservable<bool> IPlay.OnPlay() => _Stream;
    }
}
