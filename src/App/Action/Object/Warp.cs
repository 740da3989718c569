/*
 * Warp tiles grouped under the object tagged Warp. Each tile picks a random other active tile as
 * its destination and a random neighbouring direction that the Stage floor marks valid. A tile is
 * deactivated when a block hits it, which removes it from destination picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityGame.App.Action.Collision;
using UnityGame.Data;

namespace UnityGame.App.Action.Object
{
    public class Warp : MonoBehaviour, IBlockReceiver
    {
        [SerializeField]SpriteRenderer _SpriteWarp;
        [SerializeField]Sprite[] _SpriteDesign;

        private void Awake()
        {
            // If there is no Warp-tagged object, ?. passes null and the tile stays at the scene
            // root.
            transform.SetParent(GameObject.FindWithTag("Warp")?.transform);
            // DesignId indexes _SpriteDesign directly, so the array needs one sprite for each
            // design.
            _SpriteWarp.sprite = _SpriteDesign[Network.Config.DesignId];
        }

        public Warp GetWarpTo()
        {
            var random = new System.Random();
            var list = GameObject.FindGameObjectWithTag("Warp").GetComponentsInChildren<Warp>().Where(x => x != this).Where(x => x.Available).OrderBy(_ => random.Next()).ToList();
            return list.FirstOrDefault();
        }

        private static List<Vector3> CheckOffset = new List<Vector3>
        {
            new Vector3(0, 0, 1),
            new Vector3(0, 0, -1),
            new Vector3(1, 0, 0),
            new Vector3(-1, 0, 0),
        };
        /// <summary>
        /// Returns a random neighbouring direction that is valid on the floor, or null when there is
        /// none.
        /// </summary>
        public Vector3? GetValidDir()
        {
            var floorData = GameObject.FindWithTag("Stage").GetComponent<Stage>().Floor;
            if (floorData != null)
            {
                var random = new System.Random();
                // The position is floored to a cell, and world z is the floor row, matching how
                // Stage places gimmicks at (x, 0, y).
                var nX = Mathf.FloorToInt(transform.position.x);
                var nY = Mathf.FloorToInt(transform.position.z);
                // Casting to Vector3? lets FirstOrDefault return null rather than a zero vector
                // when no neighbour is valid.
                return CheckOffset.Where(x => floorData.IsValid(nX + (int)x.x, nY + (int)x.z)).OrderBy(_ => random.Next()).Select(x => (Vector3?)x).FirstOrDefault();
            }
            return null;
        }

        bool Available { get { return gameObject.activeSelf; } }

        void IBlockReceiver.OnHit()
        {
            gameObject.SetActive(false);
        }
    }
}
