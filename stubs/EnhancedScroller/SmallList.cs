// Stand-in for the EnhancedScroller plug-in's EnhancedUI.SmallList<T>: a plain growable list.
using System.Collections.Generic;

namespace EnhancedUI
{
    public class SmallList<T>
    {
        readonly List<T> m_Data = new List<T>();

        public int Count { get { return m_Data.Count; } }

        public T this[int i]
        {
            get { return m_Data[i]; }
            set { m_Data[i] = value; }
        }

        public void Add(T item) { m_Data.Add(item); }
        /// <summary>
        /// Arguments are in the plug-in's order: item first, then index.
        /// </summary>
        public void Insert(T item, int index) { m_Data.Insert(index, item); }
        public void RemoveAt(int index) { m_Data.RemoveAt(index); }
        public void Clear() { m_Data.Clear(); }
    }
}
