/*
 * Fills the stage's sudden-death cells with fixed blocks over the remaining game time. Each time
 * the game-time object emits, Start launches SetBlockEx, and the judge's exit stream stops the
 * latest run. SetBlockEx walks two cursors along shrinking rectangular spirals and places a block
 * per cursor each round, waiting a fixed interval between rounds until every sudden-death cell is
 * filled.
 */
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.App.Network;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Action.Object
{
    public class SuddenDeath : MonoBehaviour
    {
        private class SetData
        {
            public int Rno;
            public int MinX;
            public int MaxX;
            public int MinZ;
            public int MaxZ;
            public int X;
            public int Z;
        }

        #region Serialized

        /// <summary>ステージのデータ</summary>
        [SerializeField] DataStage _DataStage;

        [SerializeField] GameObject _FixedBlock;
        [SerializeField] GameObject _GameTime;

        #endregion

        /// <summary>ゲーム開始時の関数（初期化処理など）</summary>
        void Start()
        {
            var judge = GameObject.FindGameObjectWithTag("Judge").GetComponent<Judge>();
            var data = _DataStage.StageData.FirstOrDefault(x => x.No == Config.StageId);
            Coroutine coroutine = null;
            // coroutine holds only the most recently started run. The Where drops exit events that
            // arrive before any run has begun.
            judge.StreamExit.Where(_ => null != coroutine).Subscribe(_ =>
            {
                StopCoroutine(coroutine);
            });
            _GameTime.GetComponent<IObservableEx<float>>().OnStream().Subscribe(x =>
            {
                // Gives seconds left minus one: an emitted 100 with PhotonUtility.Time at 40 gives
                // 59.
                var time = x- PhotonUtility.Time - 1f;
                coroutine = StartCoroutine(SetBlockEx(time));
            });
        }

        private IEnumerator SetBlockEx(float allTime)
        {
            var data = _DataStage.StageData.FirstOrDefault(x => x.No == Config.StageId);

            // Counts the sudden-death cells in all rows, which is how many blocks the loop must
            // place.
            var floorNum = data.Floor.Value.Sum(x => x.Value.Count(y => FloorData.IsSuddenDeath((FloorData.FloorNo)y)));
            var cursors = new System.Collections.Generic.List<SetData>
            {
                new SetData
                {
                    // The two cursors start at opposite corners and move in step. Each ring
                    // shrinks by cursors.Count, because both walk interleaved rings.
                    X = 0,Z=0,Rno=0,MinX=0,MinZ=1,MaxX=data.StageBasic.W-1,MaxZ=data.StageBasic.H
                },
                new SetData
                {
                    X = data.StageBasic.W-1,Z=data.StageBasic.H-1,Rno=2,MinX=1,MinZ=0,MaxX=data.StageBasic.W,MaxZ=data.StageBasic.H-1
                }
            };
            // Cells already filled, so that neither cursor fills one twice or stops on one.
            var filled = new System.Collections.Generic.HashSet<(int, int)>();
            UnityEngine.Events.UnityAction<SetData, bool> next = (d, init) =>
            {
                // On the first call, a cursor stays put if its start cell is already a
                // sudden-death cell.
                if (init && FloorData.IsSuddenDeath(data.Floor.GetNo(d.X, d.Z))) return;
                // Rno sets the direction: 0 raises Z, 1 raises X, 2 lowers Z, 3 lowers X. At a
                // bound the cursor turns, steps in the new direction and narrows the side it just
                // walked. The search stops at the first unfilled sudden-death cell, or after 100
                // steps.
                for (var c = 0; c <100;c++)
                {
                    switch (d.Rno)
                    {
                        // On a 5 by 4 stage, the first cursor climbs X=0 to Z=3, turns to (1,3)
                        // and sets MinX to 2. The second cursor descends X=4 and takes the bottom
                        // row, so the outer ring is split between the two cursors.
                        case 0:
                            if (d.Z + 1 >= d.MaxZ)
                            {
                                d.Rno++;
                                d.X++;
                                d.MinX+= cursors.Count;
                            }
                            else
                            {
                                d.Z++;
                            }
                            break;
                        case 1:
                            if (d.X + 1 >= d.MaxX)
                            {
                                d.Rno++;
                                d.Z--;
                                d.MaxZ-= cursors.Count;
                            }
                            else
                            {
                                d.X++;
                            }

                            break;
                        case 2:
                            if (d.Z - 1 < d.MinZ)
                            {
                                d.Rno++;
                                d.X--;
                                d.MaxX-= cursors.Count;
                            }
                            else
                            {
                                d.Z--;
                            }

                            break;
                        case 3:
                            if (d.X - 1 < d.MinX)
                            {
                                d.Rno = 0;
                                d.Z++;
                                d.MinZ+= cursors.Count;
                            }
                            else
                            {
                                d.X--;
                            }

                            break;
                    }
                    if (FloorData.IsSuddenDeath(data.Floor.GetNo(d.X, d.Z)) && !filled.Contains((d.X, d.Z)))
                    {
                        break;
                    }
                }
            };
            cursors.ForEach(d => next.Invoke(d, true));
            // With 60 seconds, 40 cells and two cursors, the wait is 3 seconds, and the 20 rounds
            // span about 60 seconds. If there are no cells, the loop never runs.
            var interval = allTime / floorNum * cursors.Count;
            while (floorNum > 0)
            {
                cursors.ForEach(d =>
                {
                    if (floorNum > 0 && FloorData.IsSuddenDeath(data.Floor.GetNo(d.X, d.Z)))
                    {
                        // Add returns false for a cell that already has a block, so no cell gets a
                        // second block; the cursor advances either way.
                        if (filled.Add((d.X, d.Z)))
                        {
                            Instantiate(_FixedBlock, new Vector3(d.X, 0, d.Z), Quaternion.identity, transform);
                            --floorNum;
                        }
                        next.Invoke(d, false);
                    }
                });
                yield return new WaitForSeconds(interval);
            }
        }
    }
}
