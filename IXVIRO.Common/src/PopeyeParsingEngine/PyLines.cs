/*
 * Wraps a list of PyLine objects with a count, a read-only indexer, an append method and an
 * enumerator. The public GetEnumerator lets foreach walk the lines in the order they were added.
 */
using System.Collections.Generic;

namespace IXVIRO.Common.PopeyeParsingEngine
{
    public class PyLines
    {
        public PyLines()
        {
            Lines = new List<PyLine>();
        }

        public int Count
        {
            get
            {
                return Lines.Count;
            }
        }
        public List<PyLine> Lines { get; set; }

        /// <summary>
        /// indexer
        /// </summary>
        public PyLine this[int idx]
        {
            get
            {
                // An index outside 0 to Count-1 makes the underlying List throw
                // ArgumentOutOfRangeException.
                return Lines[idx];
            }
        }

        public void Add(PyLine line)
        {
            Lines.Add(line);
        }

        public IEnumerator<PyLine> GetEnumerator()
        {
            foreach (PyLine item in Lines)
            {
                yield return item;
            }
        }
    }
}
