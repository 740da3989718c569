/*
 * Lays out a player avatar's sprites and drives its Unity Animator from a movement direction, and
 * syncs that direction over the network. Start builds an update closure that maps the direction to
 * one of four facing indices, then positions, flips, rotates and sorts the body, head, legs,
 * weapon, hands and option-face renderers from per-facing tables, adding offsets and rotations
 * from avatar data. Speed events that pass IsMine, plus the first shot, feed that closure, and a
 * zero speed pauses the animator. Direction and speed are written to the view stream and, on the
 * reading side, passed to the same closure. Captured locals (oldDir, direction, speed, shot) carry
 * state between these subscriptions.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityGame.App.Presenter;
using UnityGame.Core;
using UnityGame.Data;
using System.Linq;
using UniRx;
using UnityEngine.Events;

namespace UnityGame.App.Action.Player
{
    public class Animator : NetworkAction
    {
        /// <summary>
        /// One layout entry for a part at one facing. Pos is multiplied by avatar.Scaling when
        /// applied. Sort left at Max means the renderer's sortingOrder is not touched.
        /// </summary>
        public class Setting
        {
            public bool Enabled { get; set; } = true;
            public Data.Sort.Type Sort { get; set; } = Data.Sort.Type.Max;
            public Vector3 Pos { get; set; }
            public float Angle { get; set; }
            public bool FlipX { get; set; }
            public bool FlipY { get; set; }
        }

        /// <summary>
        /// Indexed by the facing index that update computes: 0 when dir.z is above Threshold, 1
        /// when below its negative, 2 for positive x, 3 for negative x. Only index 3 mirrors the
        /// sprite.
        /// </summary>
        readonly Setting[] BodySettings = new Setting[]
        {
            new Setting(){ FlipX = false },
            new Setting(){ FlipX = false },
            new Setting(){ FlipX = false },
            new Setting(){ FlipX = true },
        };

        /// <summary>
        /// Entry 0 is disabled, so the weapon renderer is hidden at facing index 0.
        /// </summary>
        public static readonly Setting[] WeaponSettings = new Animator.Setting[]
        {
            new Setting(){ Enabled = false },
            new Setting(){ Pos = new Vector3(-0.35F,    0.3375F), FlipX = false,    Sort = Sort.Type.HandF,  Angle = 0 },
            new Setting(){ Pos = new Vector3( 0.70375F,-0.165F),  FlipX = false,    Sort = Sort.Type.Weapon, Angle = 7 },
            new Setting(){ Pos = new Vector3(-0.70375F,-0.165F),  FlipX = true,     Sort = Sort.Type.Weapon, Angle = -7 }
        };

        /// <summary>
        /// Only index 0 uses the BackHead sort. The side entries shift the head sideways and mirror
        /// it at index 3.
        /// </summary>
        readonly Setting[] HeadSettings = new Setting[]
        {
            new Setting(){ FlipX = false,    Pos = new Vector3( 0,1.08F,0),     Sort = Sort.Type.BackHead },    // Back
            new Setting(){ FlipX = false,    Pos = new Vector3( 0,1.08F,0),     Sort = Sort.Type.Head },        // Forward
            new Setting(){ FlipX = false,    Pos = new Vector3(0.7F,  1.1F,0),  Sort = Sort.Type.Head },        // Right
            new Setting(){ FlipX = true,     Pos = new Vector3(-0.7F, 1.1F,0),  Sort = Sort.Type.Head }         // Left
        };

        /// <summary>
        /// First dimension is the hand's position in avatar.Hands (rows exist for 0 and 1), second
        /// is the facing index. The second row leaves Sort at Max, so that hand keeps its current
        /// sortingOrder, and it is hidden at facing 0.
        /// </summary>
        readonly Setting[,] HandSettings = new Setting[,]
        {   //                                           Pos                      Angle  Sort
            {
                new Setting(){ FlipX = false, Enabled = true,   Pos = new Vector2( 0.51750F,-0.147500F), Angle = 195, Sort = Sort.Type.BodyB },     // Back
                new Setting(){ FlipX = false, Enabled = true,   Pos = new Vector2(-0.51375F,-0.097500F), Angle = 15,  Sort = Sort.Type.HandR },     // Forward
                new Setting(){ FlipX = false, Enabled = true,   Pos = new Vector3( 0.00375F,-0.188750F), Angle = 15,  Sort = Sort.Type.HandR },     // Right
                new Setting(){ FlipX = true,  Enabled = true,   Pos = new Vector3(-0.00375F,-0.188750F), Angle = -15, Sort = Sort.Type.HandR }      // Left
            },
            {
                new Setting(){ FlipX = false, Enabled = false },    // Back
                new Setting(){ FlipX = false, Enabled = true,   Pos = new Vector2(-0.16250F,-0.298750F), Angle = 105 },    // Forward
                new Setting(){ FlipX = false, Enabled = true,   Pos = new Vector3( 1.51125F,-0.262500F), Angle = 15 },     // Right
                new Setting(){ FlipX = true,  Enabled = true,   Pos = new Vector3(-1.51125F,-0.262500F), Angle = -15 }     // Left
            }
        };

        /// <summary>
        /// First dimension is the leg's position in avatar.Legs, second is the facing index.
        /// </summary>
        readonly Setting[,] LegsSettings = new Setting[,]
        {
            {
                new Setting(){ FlipX = true,    Pos = new Vector2( 0.65F, -1.08750F)   },   //Back
                new Setting(){ FlipX = false,   Pos = new Vector2(-0.66F, -1.12000F)   },   //Forward
                new Setting(){ FlipX = true,    Pos = new Vector3(-0.45F, -1.01625F), Angle = -9 },    // Right
                new Setting(){ FlipX = false,   Pos = new Vector3( 0.45F, -1.01625F), Angle = 9 },    // Left
            },
            {
                new Setting(){ FlipX = true,    Pos = new Vector2(-0.65F, -1.08750F)   },   //Back
                new Setting(){ FlipX = false,   Pos = new Vector2( 0.66F, -1.12000F)   },   //Forward
                new Setting(){ FlipX = false,   Pos = new Vector3( 0.80875F, -1.01F), Angle = 9 },    // Right
                new Setting(){ FlipX = true,    Pos = new Vector3(-0.80875F, -1.01F), Angle = -9 }     // Left
            }
        };

        readonly Setting[] OptionSettings = new Setting[]
        {
            new Setting(){ FlipX = false},
            new Setting(){ FlipX = false},
            new Setting(){ FlipX = false},
            new Setting(){ FlipX = true},
        };

        /// <summary>
        /// Components whose magnitude is at or below this count as zero. For example, (0.05, 0,
        /// -0.08) passes no branch in update and keeps the default index 0.
        /// </summary>
        const float Threshold = 0.1F;

        /// <summary>
        /// Optional. Each use below checks it before touching it.
        /// </summary>
        [SerializeField]
        UnityEngine.Animator _Animator;

        /// <summary>
        /// Needs a Provider with an Avatar on the same object. Ability may be absent, in which case
        /// speed falls back to 1.
        /// </summary>
        void Start()
        {
            var provider = GetComponent<Provider>();
            var ability = GetComponent<Ability>();
            var avatar = provider.Avatar;

            // Resets a renderer to a table entry: visibility, flips, scaled local position and
            // absolute Z angle. A null or destroyed renderer is skipped.
            UnityAction<SpriteRenderer, Setting, Sprite> spriteSetting = (sr, setting, sprite) =>
            {
                if(!sr) return;
                sr.enabled = setting.Enabled;
                sr.flipX = setting.FlipX;
                sr.flipY = setting.FlipY;
                sr.transform.localPosition = setting.Pos * avatar.Scaling;
                sr.transform.SetLocalEulerAngleZ(setting.Angle);
                if(setting.Sort < Sort.Type.Max)
                {
                    sr.sortingOrder = Sort.GetValue(setting.Sort);
                }

                sr.sprite = sprite;
            };

            // Adds a data-driven offset on top of the position that spriteSetting just wrote, so
            // it must run after spriteSetting or it would be overwritten. The x offset is mirrored
            // for flipped sprites. Example: offset (0.1, 0.2), flipX true, Scaling 2 adds (-0.2,
            // 0.4).
            UnityAction<SpriteRenderer, AvatarAsset,DirectionType, int> offsetExtention = (sr, target, dt, index) =>
            {
                if(sr == null || target == null) return;
                var pos = AvatarUtil.CalcOffset(avatar.BodyData, target, dt, AvatarKind.Default, index);
                sr.transform.localPosition += new Vector3(pos.x * (sr.flipX ? -1 : 1), pos.y) * avatar.Scaling;
            };

            // Hashed once so each update avoids a string lookup.
            var idDir = UnityEngine.Animator.StringToHash("Dir");
            // Starts at a value unlikely to be a real input so the first direction triggers a full
            // layout. The shot and stop handlers reset it for the same reason.
            Vector3 oldDir = Vector3.one;
            UnityAction<Vector3, float> update = (dir,animSpeed) =>
            {
                
                // An unchanged direction skips all layout work and the animator update.
                if (oldDir == dir) return;
                oldDir = dir;

                // If no component passes Threshold, these defaults stand and the avatar is laid
                // out as index 0.
                int index = 0;
                var dt = DirectionType.Forward;
                var avatarKind = AvatarKind.Foward;
                // z is tested before x, so a diagonal such as (0.5, 0, 0.5) picks index 0, not a
                // side.
                if (dir.z > Threshold)
                {
                    index = 0;
                    dt = DirectionType.Forward;
                    avatarKind = AvatarKind.Foward;
                }
                else if (dir.z < -Threshold)
                {
                    index = 1;
                    dt = DirectionType.Backward;
                    avatarKind = AvatarKind.Back;
                }
                else if (dir.x > Threshold)
                {
                    index = 2;
                    dt = DirectionType.Side;
                    avatarKind = AvatarKind.Side;
                }
                else if (dir.x < -Threshold)
                {
                    index = 3;
                    dt = DirectionType.Side;
                    avatarKind = AvatarKind.Side;
                }
                // Publishes the chosen facing index to other users of the provider.
                provider.StreamAvatarDirection.Value = index;

                spriteSetting(avatar.Body?.GetSpriteRenderer(), BodySettings[index], AvatarUtil.GetBodySprite(avatar.BodySprites, avatar.OptionBodySprites, dt));
                spriteSetting(avatar.Head?.GetSpriteRenderer(), HeadSettings[index], avatar.BodySprites?.CharacterHead(dt));

                // Null or renderer-less legs are dropped first. Each remaining leg's row in
                // LegsSettings is found by its position in the original list.
                avatar.Legs.Select(x => x == null ? null : x.gameObject.GetSpriteRenderer()).Where(x => x).ToList().ForEach(x =>
                {
                    var i = avatar.Legs.IndexOf(x.gameObject);
                    spriteSetting(x, LegsSettings[i, index], AvatarUtil.GetLegSprite(avatar.BodySprites, avatar.OptionBodySprites, i));
                });

                // After the table angle is set, the data rotation is added to it. The data
                // rotation keeps its sign only at index 2 and is negated otherwise. Example: index
                // 3 table angle -7 with data 10 gives -17.
                if(avatar.WeaponData != null && avatar.Weapon)
                {
                    spriteSetting(avatar.Weapon?.GetSpriteRenderer(), WeaponSettings[index], avatar.WeaponSprites?.Weapon(dt));
                    offsetExtention(avatar.Weapon?.GetSpriteRenderer(), avatar.WeaponData, dt, 0);

                    var rotationZ = AvatarUtil.GetRotation(avatar.BodyData, avatar.WeaponData, dt, 0);
                    rotationZ *= (dt == DirectionType.Side && index != 3 ? 1 : -1);
                    rotationZ += avatar.Weapon.transform.localRotation.eulerAngles.z;
                    avatar.Weapon.transform.localRotation = Quaternion.Euler(0F, 0F, rotationZ);
                }

                var bodyData = avatar.BodyData;
                avatar.Hands.Select(x => x == null ? null : x.gameObject.GetSpriteRenderer()).Where(x => x).ToList().ForEach(x =>
                {
                    // The hand's row in HandSettings and its Hand1-based kind both come from its
                    // position in avatar.Hands.
                    var i = avatar.Hands.ToList().IndexOf(x.gameObject);
                    spriteSetting(x, HandSettings[i, index], AvatarUtil.GetHandSprite(avatar.BodySprites, avatar.OptionBodySprites, i));

                    // Unlike offsetExtention, this offset's x is mirrored only at index 3, not
                    // from the renderer's flip.
                    var pos = AvatarUtil.GetHandOffset(bodyData, avatar.WeaponData, dt, i);
                    if(pos != null)
                    {
                        var offset = pos.Offset;
                        offset.x *= index == 3 ? -1F : 1F;
                        x.transform.localPosition += (Vector3)offset * avatar.Scaling;
                    }

                    if(avatar.WeaponData != null)
                    {
                        // AvatarKind.Hand1 + i picks the per-hand rotation entry. The same sign
                        // rule as the weapon applies, added to the table angle.
                        var rotationZ = AvatarUtil.GetRotation(avatar.WeaponData, dt, AvatarParts.Character, AvatarKind.Hand1 + i);
                        rotationZ *= (dt == DirectionType.Side && index != 3 ? 1 : -1);
                        rotationZ += x.transform.localRotation.eulerAngles.z;
                        x.transform.localRotation = Quaternion.Euler(0F, 0F, rotationZ);
                    }
                });

                if(avatar.OptionFace)
                {
                    var optionFaceSR = avatar.OptionFace.GetSpriteRenderer();
                    var target = avatar.OptionFaceData;
                    var faceSprites = avatar.OptionFaceSprites;

                    int optionFaceIndex = 0;
                    // The option face is only laid out when its renderer, body data, face data and
                    // sprites all exist. Otherwise it keeps its previous state.
                    if (optionFaceSR != null && bodyData != null && target != null && faceSprites != null)
                    {
                        var avatarKind2 = bodyData.Parameters
                            .Where(x => x.ParameterType == ParameterType.SpriteChange)
                            .Where(x => x.Direction == dt)
                            .Where(x => x.AvatarParts == target.AvatarParts)
                            .Select(x => x.AvatarKind)
                            .DefaultIfEmpty(avatarKind)
                            .First();
                        spriteSetting(optionFaceSR, OptionSettings[index], faceSprites.OptionFace(dt));
                        offsetExtention(optionFaceSR,target, dt, 0);

                        var param = AvatarUtil.GetAvatarParameter(bodyData, ParameterType.SortingOrder, AvatarParts.OptionFace, target, dt, optionFaceIndex);
                        // Sort order comes from the body data first, then the accessory's own data
                        // for this direction and index 0. If neither has one, it uses HeadF when
                        // facing forward and HeadB otherwise.
                        optionFaceSR.sortingOrder =
                            Sort.GetValue(param != null
                                ? param.SortingType
                                : target.Parameters
                                .Where(x => x.ParameterType == ParameterType.SortingOrder)
                                .Where(x => x.Direction == dt)
                                .Where(x => x.Index == optionFaceIndex)
                                .Select(x => x.SortingType)
                                .DefaultIfEmpty(dt == DirectionType.Forward ? Sort.Type.HeadF : Sort.Type.HeadB)
                                .First());

                        // Scale is set absolutely from the data, times avatar.Scaling, each time
                        // the facing changes.
                        avatar.OptionFace.transform.localScale = AvatarUtil.GetScale(bodyData, target, dt, optionFaceIndex) * avatar.Scaling;

                        var rotationZ = AvatarUtil.GetRotation(bodyData, target, dt, optionFaceIndex);
                        // Unlike the weapon and hands, this rotation replaces the current angle
                        // rather than adding to it.
                        avatar.OptionFace.transform.localRotation = Quaternion.Euler(0F, 0F, rotationZ * (dt == DirectionType.Side && index != 3 ? 1 : -1));

                        // OptionFace2 is toggled only when the face data has some AddParts entry.
                        // It shows only if one matches the current direction, and it uses the
                        // sprite and layout of that entry's SourceDirection.
                        if (target.Parameters.Any(x => x.ParameterType == ParameterType.AddParts))
                        {
                            var addParts = target.Parameters.FirstOrDefault(x => x.ParameterType == ParameterType.AddParts && x.Direction == dt);
                            avatar.OptionFace2.SetActive(addParts != null);

                            if (addParts != null)
                            {
                                avatar.OptionFace2.GetSpriteRenderer().sprite = faceSprites.OptionFace(addParts.SourceDirection);
                                spriteSetting(avatar.OptionFace2.GetSpriteRenderer(), OptionSettings[(int)addParts.SourceDirection], faceSprites.OptionFace(addParts.SourceDirection));
                                offsetExtention(avatar.OptionFace2.GetSpriteRenderer(), target, addParts.SourceDirection, 0);
                            }
                        }
                    }
                }

                if (_Animator)
                {
                    // Animator speed follows the caller's value, and the integer Dir parameter
                    // receives the facing index.
                    _Animator.speed = animSpeed;
                    _Animator.SetInteger(idDir, index);
                }

                // Runs on every update that passes the unchanged-direction check.
                avatar.CreateEffect(PrefabAvatar.EffectType.Battle, AvatarParts.OptionFace);
                avatar.CreateEffect(PrefabAvatar.EffectType.Battle, AvatarParts.OptionBody);
            };

            // Shared by the local subscriptions and the stream writer, so the last local state is
            // what gets sent.
            Vector3 direction = Vector3.zero;
            float speed = 0F;
            bool shot = false;
            // Speed vectors pass only when IsMine and are merged with the first shot event, which
            // raises the shot flag before reaching Subscribe. Zero vectors are dropped here and
            // handled by the stop subscription below.
            GetComponent<IMover>()
                .OnSpeed()
                .Where(_ => IsMine)
                .Merge(
                    GetComponent<IShooter>().OnShot().Take(1)
                    .Do(_ => shot = true)
                )
                .Where(x => x != Vector3.zero)
                .Subscribe(x =>
                {
                    direction = x;
                    speed = ability ? ability.SpeedRate : 1F;
                    update(x, speed);

                    // After a shot-triggered update the animator is frozen at speed 0 and oldDir
                    // is reset, so the next movement lays the avatar out again even in the same
                    // direction.
                    if(shot && _Animator)
                    {
                        shot = false;
                        speed = 0F;
                        _Animator.speed = speed;
                        oldDir = Vector3.one;
                    }
                });

            // 移動停止時の切り替わり
            GetComponent<IMover>()
                .OnSpeed()
                .Where(_ => IsMine)
                .Where(x => x == Vector3.zero)
                .Where(_ => _Animator)
                .Subscribe(x =>
                {
                    // The speed written to the stream becomes 0. Setting oldDir to zero makes the
                    // next non-zero direction differ from it and pass the check in update.
                    speed = 0F;
                    _Animator.speed = speed;
                    oldDir = Vector3.zero;
                });

            // Direction is written before speed. The reader must take them in the same order and
            // with the same types.
            SerializeViewWrite()
                .Subscribe(x =>
                {
                    x.SendNext(direction);
                    x.SendNext(speed);
                });

            SerializeViewRead()
                .Subscribe(x =>
                {

                    direction = (Vector3)x.ReceiveNext();
                    speed = (float)x.ReceiveNext();
                    // When both values are zero the layout is left as is, and only the animator
                    // speed is applied.
                    if (direction != Vector3.zero || speed != 0F)
                    {
                        update(direction, speed);
                    }
                    if (_Animator) _Animator.speed = speed;
                });
        }
    }
}
