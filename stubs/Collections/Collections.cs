// Stand-in for the Unity Collections package (Unity.Collections): fixed-size strings and a
// native list backed by a managed list.
using System;
using System.Collections.Generic;
using System.Text;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }

    // Holds up to 61 bytes of UTF-8 (the rest of its 64 bytes is the length and terminator).
    public struct FixedString64Bytes : IEquatable<FixedString64Bytes>
    {
        public const int UTF8MaxLengthInBytes = 61;

        private readonly string m_Value;

        public FixedString64Bytes(string source)
        {
            m_Value = FixedText.Truncate(source, UTF8MaxLengthInBytes);
        }

        public static implicit operator FixedString64Bytes(string s) => new FixedString64Bytes(s);
        public static bool operator ==(FixedString64Bytes a, FixedString64Bytes b) => a.Equals(b);
        public static bool operator !=(FixedString64Bytes a, FixedString64Bytes b) => !a.Equals(b);
        public bool Equals(FixedString64Bytes other) => ToString() == other.ToString();
        public override bool Equals(object obj) => obj is FixedString64Bytes other && Equals(other);
        public override int GetHashCode() => ToString().GetHashCode();
        public override string ToString() => m_Value ?? "";
    }

    // Holds up to 125 bytes of UTF-8.
    public struct FixedString128Bytes : IEquatable<FixedString128Bytes>
    {
        private readonly string m_Value;

        public FixedString128Bytes(string source)
        {
            m_Value = FixedText.Truncate(source, 125);
        }

        public static implicit operator FixedString128Bytes(string s) => new FixedString128Bytes(s);
        public static bool operator ==(FixedString128Bytes a, FixedString128Bytes b) => a.Equals(b);
        public static bool operator !=(FixedString128Bytes a, FixedString128Bytes b) => !a.Equals(b);
        public bool Equals(FixedString128Bytes other) => ToString() == other.ToString();
        public override bool Equals(object obj) => obj is FixedString128Bytes other && Equals(other);
        public override int GetHashCode() => ToString().GetHashCode();
        public override string ToString() => m_Value ?? "";
    }

    internal static class FixedText
    {
        internal static string Truncate(string source, int maxBytes)
        {
            source = source ?? "";
            while (Encoding.UTF8.GetByteCount(source) > maxBytes)
            {
                source = source.Substring(0, source.Length - 1);
            }
            return source;
        }
    }

    // A struct over shared storage: copies see the same elements, as with a native list.
    public struct NativeList<T> : IDisposable where T : struct
    {
        private List<T> m_Items;

        /// <summary>
        /// The allocator is ignored: elements live in a managed list that the garbage collector
        /// frees, whereas a real NativeList allocates unmanaged memory with it, which leaks unless
        /// disposed.
        /// </summary>
        public NativeList(Allocator allocator)
        {
            m_Items = new List<T>();
        }

        public int Length => Items.Count;

        public T this[int index] => Items[index];

        public void Add(ref T value)
        {
            Items.Add(value);
        }

        /// <summary>
        /// Only this copy drops the list; other copies keep reading the same elements, whereas
        /// disposing a real NativeList frees the storage that all its copies share.
        /// </summary>
        public void Dispose()
        {
            m_Items = null;
        }

        private List<T> Items => m_Items ?? throw new ObjectDisposedException("NativeList");
    }
}
