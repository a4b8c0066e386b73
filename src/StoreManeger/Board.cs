using System;
using System.Globalization;
using UnityEngine;

namespace StoreManeger
{
    /// <summary>
    /// One board of a store. type picks the board prefab ("Board_" + type); pos and rot are
    /// "x,y,z" texts for its world position and local euler angles.
    /// </summary>
    [Serializable]
    public class Board
    {
        public int id;
        public string nam;
        public string type;
        public string pos;
        public string rot;
        public Shelf[] shelves;

        public Vector3 GetPosition()
        {
            return ToVector(pos);
        }

        public Vector3 GetRotation()
        {
            return ToVector(rot);
        }

        static Vector3 ToVector(string xyz)
        {
            string[] v = xyz.Split(',');
            return new Vector3(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture));
        }
    }
}
