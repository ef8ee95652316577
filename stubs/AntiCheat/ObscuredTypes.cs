// Stand-in for Code Stage Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): the obscured values, here plain
// values with the same conversions and operators (no encryption).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IFormattable
    {
        /// <summary>
        /// The value is kept as is, so this stub never reports anything to
        /// ObscuredCheatingDetector, which the real obscured types can alert when their values are
        /// edited in memory.
        /// </summary>
        int value;

        ObscuredInt(int value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.value;
        public static ObscuredInt operator ++(ObscuredInt x) => new ObscuredInt(x.value + 1);
        public static ObscuredInt operator --(ObscuredInt x) => new ObscuredInt(x.value - 1);

        public override string ToString() => value.ToString();
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredFloat : IFormattable
    {
        float value;

        ObscuredFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value.value;

        public override string ToString() => value.ToString();
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredBool
    {
        bool value;

        ObscuredBool(bool value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value.value;

        public override string ToString() => value.ToString();
    }

    [Serializable]
    public sealed class ObscuredString
    {
        string value;

        ObscuredString(string value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString value) => value?.value;
        public static bool operator ==(ObscuredString a, ObscuredString b) => a?.value == b?.value;
        public static bool operator !=(ObscuredString a, ObscuredString b) => a?.value != b?.value;

        public override bool Equals(object obj) => obj is ObscuredString o && o.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value;
    }
}
