// Stand-in for CodeStage.AntiCheat.ObscuredTypes: plain value holders (no obfuscation) with implicit conversions both ways and the operators src uses; serialised by Newtonsoft.Json as their plain value.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable<int>, IFormattable
    {
        int value;
        ObscuredInt(int v) { value = v; }

        public static implicit operator ObscuredInt(int v) { return new ObscuredInt(v); }
        public static implicit operator int(ObscuredInt v) { return v.value; }
        public static ObscuredInt operator ++(ObscuredInt v) { return new ObscuredInt(v.value + 1); }
        public static ObscuredInt operator --(ObscuredInt v) { return new ObscuredInt(v.value - 1); }
        public bool Equals(ObscuredInt other) { return value == other.value; }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredInt) return value == ((ObscuredInt)obj).value;
            if (obj is int) return value == (int)obj;
            return false;
        }
        public override int GetHashCode() { return value.GetHashCode(); }
        public int CompareTo(ObscuredInt other) { return value.CompareTo(other.value); }
        public int CompareTo(int other) { return value.CompareTo(other); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format, IFormatProvider provider) { return value.ToString(format, provider); }
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IComparable<float>, IFormattable
    {
        float value;
        ObscuredFloat(float v) { value = v; }

        /// <summary>
        /// Unlike the plugin's ObscuredFloat, this one has no ++ or -- operators, so code that
        /// increments an obscured float in place will not compile against it.
        /// </summary>
        public static implicit operator ObscuredFloat(float v) { return new ObscuredFloat(v); }
        public static implicit operator float(ObscuredFloat v) { return v.value; }
        public bool Equals(ObscuredFloat other) { return value.Equals(other.value); }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredFloat) return value.Equals(((ObscuredFloat)obj).value);
            if (obj is float) return value.Equals((float)obj);
            return false;
        }
        public override int GetHashCode() { return value.GetHashCode(); }
        public int CompareTo(ObscuredFloat other) { return value.CompareTo(other.value); }
        public int CompareTo(float other) { return value.CompareTo(other); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format, IFormatProvider provider) { return value.ToString(format, provider); }
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>, IComparable<ObscuredDouble>, IComparable<double>, IFormattable
    {
        double value;
        ObscuredDouble(double v) { value = v; }

        public static implicit operator ObscuredDouble(double v) { return new ObscuredDouble(v); }
        public static implicit operator double(ObscuredDouble v) { return v.value; }
        public bool Equals(ObscuredDouble other) { return value.Equals(other.value); }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredDouble) return value.Equals(((ObscuredDouble)obj).value);
            if (obj is double) return value.Equals((double)obj);
            return false;
        }
        public override int GetHashCode() { return value.GetHashCode(); }
        public int CompareTo(ObscuredDouble other) { return value.CompareTo(other.value); }
        public int CompareTo(double other) { return value.CompareTo(other); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format, IFormatProvider provider) { return value.ToString(format, provider); }
    }

    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        bool value;
        ObscuredBool(bool v) { value = v; }

        public static implicit operator ObscuredBool(bool v) { return new ObscuredBool(v); }
        public static implicit operator bool(ObscuredBool v) { return v.value; }
        public bool Equals(ObscuredBool other) { return value == other.value; }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredBool) return value == ((ObscuredBool)obj).value;
            if (obj is bool) return value == (bool)obj;
            return false;
        }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    // A class like the plugin's: a field left unassigned is null.
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        readonly string value;
        ObscuredString(string v) { value = v; }

        public static implicit operator ObscuredString(string v) { return v == null ? null : new ObscuredString(v); }
        public static implicit operator string(ObscuredString v) { return ReferenceEquals(v, null) ? null : v.value; }
        public bool Equals(ObscuredString other) { return !ReferenceEquals(other, null) && value == other.value; }
        public override bool Equals(object obj)
        {
            if (obj is ObscuredString) return value == ((ObscuredString)obj).value;
            if (obj is string) return value == (string)obj;
            return false;
        }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value; }
    }

    // Writes an obscured value as its plain JSON value and reads it back.
    public class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            Type t = Nullable.GetUnderlyingType(objectType) ?? objectType;
            return t == typeof(ObscuredInt) || t == typeof(ObscuredFloat) || t == typeof(ObscuredDouble)
                || t == typeof(ObscuredBool) || t == typeof(ObscuredString);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) { writer.WriteNull(); return; }
            if (value is ObscuredInt) writer.WriteValue((int)(ObscuredInt)value);
            else if (value is ObscuredFloat) writer.WriteValue((float)(ObscuredFloat)value);
            else if (value is ObscuredDouble) writer.WriteValue((double)(ObscuredDouble)value);
            else if (value is ObscuredBool) writer.WriteValue((bool)(ObscuredBool)value);
            else writer.WriteValue((string)(ObscuredString)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Type t = Nullable.GetUnderlyingType(objectType) ?? objectType;
            if (reader.TokenType == JsonToken.Null)
                return t == objectType && t.IsValueType ? Activator.CreateInstance(t) : null;
            object v = reader.Value;
            if (t == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(v, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(ObscuredFloat)) return (ObscuredFloat)Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(ObscuredDouble)) return (ObscuredDouble)Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(ObscuredBool)) return (ObscuredBool)Convert.ToBoolean(v, System.Globalization.CultureInfo.InvariantCulture);
            return (ObscuredString)Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
