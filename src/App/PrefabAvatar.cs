/*
 * Holds the inspector-set sprites, sound and prefab for one avatar item, and returns the sprite
 * for a body part by facing direction or limb index. Each lookup reads one serialized group
 * (character, weapon, option face or option body). Several cases fall back to the default sprite,
 * so callers can get the default even when a group is empty. The Forward direction is served by a
 * group's back sprite and Backward by its front one.
 */
using System;
using UnityEngine;
using UnityGame.Data;

namespace UnityGame.App
{
    /// <summary>
    /// キャラクターアバター
    /// </summary>
    public class PrefabAvatar : MonoBehaviour
    {
        public enum Type
        {
            /// <summary>キャラクター</summary>
            Character,
            /// <summary>武器</summary>
            Weapon,
            /// <summary>オプション顔</summary>
            OptionFace,
            /// <summary>オプションカラダ</summary>
            OptionBody,
            /// <summary>スタンプ</summary>
            Stamp,
            /// <summary>ステージ</summary>
            Stage,
        }

        public enum EffectType
        {
            Default,
            Battle,
        }

        [SerializeField]
        private Type _Type = Type.Character;
        [SerializeField]
        private Sprite _Default = null;

        /// <summary>
        /// Head sprites come in front, back and side variants, and limbs come in right and left.
        /// </summary>
        [Serializable]
        private class CharacterData
        {
            public Sprite HeadF = null;
            public Sprite HeadB = null;
            public Sprite HeadS = null;

            public Sprite LegR = null;
            public Sprite LegL = null;

            public Sprite HandR = null;
            public Sprite HandL = null;
        }

        [Serializable]
        public class OptionFaceData
        {
            public Sprite Foward = null;
            public Sprite Back = null;
            public Sprite Side = null;
        }

        [Serializable]
        public class OptionBodyData
        {
            public Sprite BodyB = null;
            public Sprite BodyS = null;

            public Sprite HandR = null;
            public Sprite HandL = null;

            public Sprite LegR = null;
            public Sprite LegL = null;
        }

        [Serializable]
        private class WeaponData
        {
            public Sprite Foward = null;
        }

        [SerializeField]
        private CharacterData _CharacterData = new CharacterData();

        [SerializeField]
        private WeaponData _WeaponData = new WeaponData();

        [SerializeField]
        private OptionFaceData _OptionFaceData = new OptionFaceData();

        [SerializeField]
        private OptionBodyData _OptionBodyData = new OptionBodyData();

        [SerializeField]
        private AudioClip _Se = null;

        [SerializeField]
        private GameObject _Prefab = null;


        public Sprite Data => _Default;
        public AudioClip Se => _Se;
        public GameObject Prefab => _Prefab;

        /// <summary>
        /// The direction is ignored, so the body is always the default sprite.
        /// </summary>
        public Sprite CharacterBody(DirectionType dir)
        {
            return _Default;
        }

        /// <summary>
        /// キャラクターの頭を取得
        /// </summary>
        public Sprite CharacterHead(DirectionType dir)
        {
            // Forward yields HeadB and Backward yields HeadF; any direction outside the three
            // listed falls to the HeadF return below.
            switch (dir)
            {
                case DirectionType.Forward:
                    return _CharacterData.HeadB;
                case DirectionType.Backward:
                    return _CharacterData.HeadF;
                case DirectionType.Side:
                    return _CharacterData.HeadS;
            }

            return _CharacterData.HeadF;
        }

        /// <summary>
        /// Index 0 selects the right hand, and every other value, including 1 and negatives,
        /// selects the left; the legs and option limbs follow the same rule.
        /// </summary>
        public Sprite CharacterHands(int index)
        {
            if (index == 0)
            {
                return _CharacterData.HandR;
            }
            return _CharacterData.HandL;
        }

        public Sprite CharacterLegs(int index)
        {
            if (index == 0)
            {
                return _CharacterData.LegR;
            }
            return _CharacterData.LegL;
        }

        public Sprite OptionFace(DirectionType dir)
        {
            // As with the head, Forward maps to the Back sprite and Backward to Foward; any other
            // direction falls back to Foward.
            switch(dir)
            {
                case DirectionType.Forward:
                    return _OptionFaceData.Back;
                case DirectionType.Backward:
                    return _OptionFaceData.Foward;
                case DirectionType.Side:
                    return _OptionFaceData.Side;
            }
            return _OptionFaceData.Foward;
        }

        public Sprite OptionBody(DirectionType dir)
        {
            // Starts from the default sprite, which Backward and any unlisted direction keep,
            // while Forward and Side take BodyB and BodyS.
            var r = _Default;
            switch (dir)
            {
                case DirectionType.Forward:
                    r = _OptionBodyData.BodyB;
                    break;
                case DirectionType.Backward:
                    r = _Default;
                    break;
                case DirectionType.Side:
                    r = _OptionBodyData.BodyS;
                    break;
            }

            // The comparison uses Unity's overloaded equality, so an unassigned or destroyed
            // sprite comes back as a plain C# null that null-conditional operators can test.
            return r == null ? null : r;
        }

        public Sprite OptionHands(int index)
        {
            Sprite r = null;
            if (index == 0)
            {
                r = _OptionBodyData.HandR;
            }
            else
            {
                r = _OptionBodyData.HandL;
            }
            // Same conversion to a plain null as in OptionBody.
            return r == null ? null : r;
        }

        public Sprite OptionLegs(int index)
        {
            Sprite r = null;
            if (index == 0)
            {
                r = _OptionBodyData.LegR;
            }
            else
            {
                r = _OptionBodyData.LegL;
            }
            return r == null ? null : r;
        }

        /// <summary>
        /// Only Backward shows the weapon's Foward sprite; Forward, Side and anything else get the
        /// default sprite.
        /// </summary>
        public Sprite Weapon(DirectionType dir)
        {
            if( dir == DirectionType.Backward )
                return _WeaponData.Foward;
            return _Default;
        }
    }
}
