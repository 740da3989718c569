/*
 * Identifies an unlockable item by category and id and maps avatar parts onto categories; a
 * subclass adds a count.
 */
using System;
using UnityEngine;

namespace UnityGame.App
{
    [Serializable]
    public class ReleaseId
    {
        public enum CategoryId
        {
            Body,
            Weapon,
            OptionFace,
            OptionBody,
            Stamp,
            Stage,
        }
        public CategoryId Category;

        public int Id;

        public static CategoryId GetCategory(Data.AvatarParts parts)
        {
            switch (parts)
            {
                case Data.AvatarParts.Character: return CategoryId.Body;
                case Data.AvatarParts.Weapon: return CategoryId.Weapon;
                case Data.AvatarParts.OptionFace: return CategoryId.OptionFace;
                case Data.AvatarParts.OptionBody: return CategoryId.OptionBody;
                // Any other part value falls back to Body, so Stamp and Stage are never returned
                // here and IsSame treats unmapped parts as Body.
                default: return CategoryId.Body;
            }
        }
        public bool IsSame(Data.AvatarParts parts)
        {
            return Category == GetCategory(parts);
        }
    }

    [Serializable]
    public class VideoCountData : ReleaseId
    {
        public int Count;
    }
}
