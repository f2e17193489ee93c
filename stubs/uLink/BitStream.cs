// Stands in for uLink's BitStream and BitStreamCodec: the bytes that RPC arguments, login, approval
// and initial data and the state sync travel in, and the codecs the project registers for its types.
// Values carry no type on the wire: the reader reads them as the types it expects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace uLink
{
    /// <summary>
    /// A stream either writes or reads, fixed by the constructor used; WriteObject and ReadObject
    /// choose an encoding by type: enums as Int32, arrays as a length then their elements, fixed
    /// encodings for the primitives, strings, DateTime, Vector3 and Quaternion, and a registered
    /// codec for any other type.
    /// </summary>
    public class BitStream
    {
        private readonly MemoryStream ms;
        private readonly BinaryWriter w;
        private readonly BinaryReader r;

        public BitStream() { ms = new MemoryStream(); w = new BinaryWriter(ms); }

        public BitStream(byte[] data) { ms = new MemoryStream(data ?? new byte[0]); r = new BinaryReader(ms); }

        public bool isWriting { get { return w != null; } }

        public bool isReading { get { return r != null; } }

        internal byte[] ToArray() { return ms.ToArray(); }

        /// <summary>
        /// The codecOptions are dropped here, as they are in the wrappers BitStreamCodec.Add
        /// builds, so a codec never receives any, whereas uLink hands them on to the codec.
        /// </summary>
        public void Write<T>(T value, params object[] codecOptions) { WriteObject(typeof(T), value); }

        public T Read<T>(params object[] codecOptions) { return (T)ReadObject(typeof(T)); }

        public bool TryRead<T>(out T value)
        {
            value = default(T);
            if (ms.Position >= ms.Length) return false;
            value = Read<T>();
            return true;
        }

        public void WriteInt32(int value) { w.Write(value); }
        public int ReadInt32() { return r.ReadInt32(); }
        public void WriteBoolean(bool value) { w.Write(value); }
        public bool ReadBoolean() { return r.ReadBoolean(); }
        public void WriteDateTime(DateTime value) { w.Write(value.ToBinary()); }
        public DateTime ReadDateTime() { return DateTime.FromBinary(r.ReadInt64()); }
        public void WriteVector3(Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
        public Vector3 ReadVector3() { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }

        // A length of -1 stands for null, for strings and arrays alike.
        public void WriteString(string value)
        {
            if (value == null) { w.Write(-1); return; }
            WriteBytes(Encoding.UTF8.GetBytes(value));
        }

        public string ReadString()
        {
            byte[] b = ReadBytes();
            return b == null ? null : Encoding.UTF8.GetString(b);
        }

        internal void WriteBytes(byte[] b) { w.Write(b.Length); w.Write(b); }

        internal byte[] ReadBytes()
        {
            int n = r.ReadInt32();
            return n < 0 ? null : r.ReadBytes(n);
        }

        internal void WriteObject(Type t, object v)
        {
            if (v != null && t == typeof(object)) t = v.GetType();
            if (t.IsEnum) { w.Write(Convert.ToInt32(v)); return; }
            if (t.IsArray)
            {
                Array a = (Array)v;
                if (a == null) { w.Write(-1); return; }
                w.Write(a.Length);
                foreach (object e in a) WriteObject(t.GetElementType(), e);
                return;
            }
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: w.Write((bool)v); return;
                case TypeCode.Int32: w.Write((int)v); return;
                case TypeCode.Single: w.Write((float)v); return;
                case TypeCode.Double: w.Write((double)v); return;
                case TypeCode.String: WriteString((string)v); return;
                case TypeCode.DateTime: WriteDateTime((DateTime)v); return;
            }
            if (t == typeof(Vector3)) { WriteVector3((Vector3)v); return; }
            if (t == typeof(Quaternion))
            {
                Quaternion q = (Quaternion)v;
                w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w);
                return;
            }
            BitStreamCodec.Find(t).Value(this, v);
        }

        internal object ReadObject(Type t)
        {
            if (t.IsEnum) return Enum.ToObject(t, r.ReadInt32());
            if (t.IsArray)
            {
                int n = r.ReadInt32();
                if (n < 0) return null;
                Array a = Array.CreateInstance(t.GetElementType(), n);
                for (int i = 0; i < n; i++) a.SetValue(ReadObject(t.GetElementType()), i);
                return a;
            }
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: return r.ReadBoolean();
                case TypeCode.Int32: return r.ReadInt32();
                case TypeCode.Single: return r.ReadSingle();
                case TypeCode.Double: return r.ReadDouble();
                case TypeCode.String: return ReadString();
                case TypeCode.DateTime: return ReadDateTime();
            }
            if (t == typeof(Vector3)) return ReadVector3();
            if (t == typeof(Quaternion)) return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            return BitStreamCodec.Find(t).Key(this);
        }

        // The arguments of an RPC, or login or approval data, each written as its own type
        // (a null as a null string or array).
        internal static byte[] Pack(object[] args)
        {
            BitStream s = new BitStream();
            foreach (object a in args ?? new object[0])
            {
                if (a == null) s.w.Write(-1);
                else s.WriteObject(a.GetType(), a);
            }
            return s.ToArray();
        }

        // Reads them back as the types of the receiving method's first n parameters.
        internal static object[] Unpack(byte[] data, ParameterInfo[] ps, int n)
        {
            BitStream s = new BitStream(data);
            object[] a = new object[ps.Length];
            for (int i = 0; i < n; i++) a[i] = s.ReadObject(ps[i].ParameterType);
            return a;
        }
    }

    public static class BitStreamCodec
    {
        public delegate T Deserializer<T>(BitStream stream, params object[] codecOptions);

        public delegate void Serializer(BitStream stream, object value, params object[] codecOptions);

        private static readonly Dictionary<Type, KeyValuePair<Func<BitStream, object>, Action<BitStream, object>>> codecs =
            new Dictionary<Type, KeyValuePair<Func<BitStream, object>, Action<BitStream, object>>>();

        public static void Add<T>(Deserializer<T> deserializer, Serializer serializer)
        {
            codecs[typeof(T)] = new KeyValuePair<Func<BitStream, object>, Action<BitStream, object>>(
                s => deserializer(s), (s, v) => serializer(s, v));
        }

        // Arrays of every type are handled by the stream itself.
        public static void AddAndMakeArray<T>(Deserializer<T> deserializer, Serializer serializer)
        {
            Add(deserializer, serializer);
        }

        // Some types register their codec in their static constructor: run it first.
        internal static KeyValuePair<Func<BitStream, object>, Action<BitStream, object>> Find(Type t)
        {
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            KeyValuePair<Func<BitStream, object>, Action<BitStream, object>> c;
            if (!codecs.TryGetValue(t, out c)) throw new NotSupportedException("uLink.BitStream: no codec for " + t);
            return c;
        }
    }
}
