/*
 * Once at start, fills the child Image and Text with the sprite and localized title of the rank
 * entry at _Index; _Index must be a valid position in that list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Data;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UniRx;

namespace UnityGame.App
{
    public class RanksIcon : MonoBehaviour
    {

        [SerializeField]
        private DataTitleofRank _DataTitleofRank = null;

        [SerializeField]
        private int _Index = 0;

        private void Start()
        {
            var data = _DataTitleofRank.TitleofRankData[_Index];
            GetComponentInChildren<Image>().sprite = data.Sprite;
            GetComponentInChildren<Text>().text = UnityGame.Utility.TextData.Get(data.TextId);
        }
    }
}
