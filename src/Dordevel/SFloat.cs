/*
 * Keeps a float as a double shifted by a random integer offset, so the stored field never matches
 * the value it holds, while implicit conversions let it stand in for a plain float.
 */
using UnityEngine;
using System;

namespace Dordevel
{
    [Serializable]
    public class SFloat
    {
        private double value;
        private int offset;

        public SFloat(float value = 0)
        {
            Value = value;
        }

        public float Value
        {
            get
            {
                return (float)(value + offset);
            }
            set
            {
                // A new offset is drawn on every set. For example, setting 5 with offset 100
                // stores -95, and the getter adds the 100 back.
                offset = UnityEngine.Random.Range(-123456, 123456);
                this.value = (double)value - offset;
            }
        }

        public static implicit operator SFloat(float value)
        {
            return new SFloat() { Value = value };
        }
        public static implicit operator float(SFloat value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }
    }
}
