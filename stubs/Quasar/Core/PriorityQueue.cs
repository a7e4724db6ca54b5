// Stand-in for the maker's engine (Quasar.*): PriorityQueue<T>, a binary min-heap ordered by a comparer (the A* search's open set).
using System.Collections.Generic;

namespace Quasar.Global
{
    public class PriorityQueue<T>
    {
        readonly List<T> heap = new List<T>();
        readonly IComparer<T> comparer;

        public PriorityQueue(IComparer<T> comparer) { this.comparer = comparer; }
        public void Clear() => heap.Clear();

        public void Push(T item) { heap.Add(item); Up(heap.Count - 1); }
        /// <summary>Removes and returns the least item.</summary>
        public T Pop()
        {
            T top = heap[0];
            heap[0] = heap[^1];
            heap.RemoveAt(heap.Count - 1);
            if (heap.Count > 0) Down(0);
            return top;
        }
        /// <summary>Reorders an item whose priority has changed.</summary>
        public void Update(T item)
        {
            int i = heap.IndexOf(item);
            if (i >= 0) { Up(i); Down(i); }
        }

        bool Less(int a, int b) => comparer.Compare(heap[a], heap[b]) < 0;
        void Swap(int a, int b) => (heap[a], heap[b]) = (heap[b], heap[a]);
        void Up(int i) { for (; i > 0 && Less(i, (i - 1) / 2); i = (i - 1) / 2) Swap(i, (i - 1) / 2); }
        void Down(int i)
        {
            while (true)
            {
                int l = 2 * i + 1, r = l + 1, m = i;
                if (l < heap.Count && Less(l, m)) m = l;
                if (r < heap.Count && Less(r, m)) m = r;
                if (m == i) return;
                Swap(i, m); i = m;
            }
        }
    }
}
