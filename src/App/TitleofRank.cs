/*
 * Shows a rank title image, an experience bar and an experience label for an experience total,
 * using the ordered thresholds in _DataTitleofRank. Refresh finds the rank, fills the bar within
 * that rank's band and returns the rank index. AddExp feeds that index back in, so a rank change
 * during its tween plays a scale pop. In Myself mode the saved experience is shown at start; in
 * Other mode nothing is shown until Refresh is called from outside.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Data;
using UnityGame.App.Manager;
using UnityGame.Utility;

namespace UnityGame.App
{
    /// <summary>
    /// 称号表示.
    /// </summary>
    public class TitleofRank : MonoBehaviour
    {
        /// <summary>
        /// 称号データ.
        /// </summary>
        [SerializeField]
        DataTitleofRank _DataTitleofRank;

        /// <summary>
        /// 画像表示.
        /// </summary>
        [SerializeField]
        Image _ImageTitle;

        /// <summary>
        /// 経験値バー.
        /// </summary>
        [SerializeField]
        Slider _SliderExp;

        /// <summary>
        /// 経験値テキスト.
        /// </summary>
        [SerializeField]
        Text _TextExp;

        /// <summary>
        /// SetType.
        /// </summary>
        enum SetType
        {
            Myself,
            Other,
        }

        /// <summary>
        /// _SetType.
        /// </summary>
        [SerializeField]
        SetType _SetType;

        /// <summary>
        /// 開始時処理.
        /// </summary>
        void Start()
        {
            switch(_SetType)
            {
                case SetType.Myself:
                    {
                        Refresh(SaveManager.Instance.Game.BattleLog.Exp);
                    }
                    break;

                case SetType.Other:
                    break;
            }
        }

        /// <summary>
        /// 表示を更新.
        /// </summary>
        public int Refresh(int exp, int preIndex = -1)
        {
            // Set.
            var index = GetRankIndex(exp);
            // The band runs from the previous rank's threshold up to this rank's threshold. For
            // example, thresholds 100, 300, 600 and exp 150 give index 1, before 100 and after
            // 300.
            var before = (index == 0) ? 0 : _DataTitleofRank.TitleofRankData[index - 1].Exp;
            var after = _DataTitleofRank.TitleofRankData[index].Exp;

            if(_ImageTitle)
            {
                _ImageTitle.sprite = _DataTitleofRank.TitleofRankData[index].Sprite;

                // The pop, from 1.5x back to 1x over 0.5 seconds, plays only when a previous index
                // is given and differs from the new one. A preIndex of -1 skips it.
                if((preIndex >= 0) && (preIndex != index))
                {
                    _ImageTitle.transform.localScale = Vector3.one * 1.5f;
                    LeanTween.scale(_ImageTitle.gameObject, Vector3.one, 0.5f)
                        .setEaseInCirc();
                }
            }

            if(_SliderExp)
            {
                // InverseLerp clamps to 0..1. So 150 in the 100..300 band gives 0.25, and any exp
                // at or past the last threshold gives 1.
                _SliderExp.value = Mathf.InverseLerp(before, after, exp);
            }

            if(_TextExp)
            {
                // True only at the last rank once its threshold is reached, because GetRankIndex
                // otherwise picks a rank whose threshold is above exp.
                if(exp >= after)
                {
                    _TextExp.text = TextData.Get("Ranks3");
                }
                else
                {
                    var text = TextData.Get("Ranks2");
                    // Shows progress inside the band. For example, 150 in 100..300 gives {n}=50
                    // and {m}=200.
                    text = text.Replace("{n}", $"{exp - before}");
                    text = text.Replace("{m}", $"{after - before}");
                    _TextExp.text = text;
                }
            }

            return index;
        }

        /// <summary>
        /// 該当経験値に該当するランクの配列番号を取得.
        /// </summary>
        int GetRankIndex(int exp)
        {
            var result = 0;
            // Stops at the first threshold above exp. If none is above, result ends at Count and
            // the clamp pulls it back to the last rank; for example, exp 700 with thresholds 100,
            // 300, 600 gives 2.
            for(; result < _DataTitleofRank.TitleofRankData.Count; result++)
            {
                if(exp < _DataTitleofRank.TitleofRankData[result].Exp)
                {
                    break;
                }
            }

            return Mathf.Clamp(result, 0, _DataTitleofRank.TitleofRankData.Count - 1);
        }

        /// <summary>
        /// 経験値付与.
        /// </summary>
        public void AddExp(int exp)
        {
            var before = SaveManager.Instance.Game.BattleLog.Exp;
            // The passed value is the tween's end total, not an amount added to the saved total.
            var after = exp;

            var index = -1;

            // Counts from the saved total to the given value over 0.5 seconds, after a 0.5-second
            // delay, flooring each step. index carries the previous rank across updates, so
            // crossing a threshold triggers the pop.
            LeanTween.value(before, after, 0.5f)
                .setDelay(0.5f)
                .setOnUpdate((float x) => 
                    {
                        index = Refresh(Mathf.FloorToInt(x), index);
                    });
        }
    }
}
