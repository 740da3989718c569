/*
 * Editor test harness that builds an AvatarData from the inspector part numbers, loads it into one
 * Avatar presenter under the canvas, and republishes the data and a muzzle flash flag as streams.
 * Child AvatarTestActor components find it through GetComponentInParent.
 */
using UnityEngine;
using UniRx;

namespace UnityGame.Develop
{
    public class AvatarTest : MonoBehaviour
    {
        [SerializeField]
        Data.DataAvatar _DataAvatar;
        [SerializeField]
        Transform _AvatarCanvas;

        [SerializeField]
        int _BodyNo;
        [SerializeField]
        int _WeaponNo;
        [SerializeField]
        int _OptionFaceNo;
        [SerializeField]
        int _OptionBodyNo;

        [SerializeField]
        bool _IsShowMuzzleFlash;

        App.Presenter.Avatar _Avatar;

        /// <summary>
        /// The attribute names ApplyAvatar with the label Apply; the int field only carries it.
        /// </summary>
        [Button("ApplyAvatar", "Apply")]
        [SerializeField]
        int ApplyAvatarDummy;
        ReactiveProperty<App.AvatarData> _StreamAvatar = new ReactiveProperty<App.AvatarData>();
        ReactiveProperty<bool> _StreamShowMuzzleFlash = new ReactiveProperty<bool>();

        void Start()
        {
            ApplyAvatar();
        }

        void ApplyAvatar()
        {
            var data = new App.AvatarData();
            data.Ids[(int)Data.AvatarParts.Character] = _BodyNo;
            data.Ids[(int)Data.AvatarParts.Weapon] = _WeaponNo;
            data.Ids[(int)Data.AvatarParts.OptionFace] = _OptionFaceNo;
            data.Ids[(int)Data.AvatarParts.OptionBody] = _OptionBodyNo;
            // Created on the first apply and reused afterwards.
            _Avatar = _Avatar ?? new App.Presenter.Avatar(_DataAvatar, _AvatarCanvas, 1);
            _Avatar.Load(data);
            // Each apply publishes a new instance, so subscribers are notified even when the part
            // numbers are unchanged.
            _StreamAvatar.Value = data;
        }
        void OnValidate()
        {
            // OnValidate runs when inspector values change; the property publishes only when the
            // flag differs.
            _StreamShowMuzzleFlash.Value = _IsShowMuzzleFlash;
        }
        public System.IObservable<App.AvatarData> OnAvatarStream()
        {
            return _StreamAvatar;
        }
        public System.IObservable<bool> OnShowMuzzleFlashStream()
        {
            return _StreamShowMuzzleFlash;
        }
    }    
}
