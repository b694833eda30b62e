using System;
using System.Collections.Generic;

namespace Quaravel.Tools
{
	public class MemoryManager
	{
        #region Private
        private static Dictionary<int, Stack<Byte[]>> pool = new Dictionary<int, Stack<Byte[]>>();

        /// <summary>
        /// Get a stack index in a thread-safe way for speed
        /// </summary>
        /// <param name="size">Size</param>
        /// <returns>Stack with index</returns>
        private static Stack<Byte[]> safe_stack_index(int size)
        {
            lock (pool)
            {
                //Create thread safe stack if one does not exist
                if (pool.ContainsKey(size)) return pool[size];
                Stack<Byte[]> stack = new Stack<byte[]>();
                pool.Add(size, stack);
                return stack;
            }
        }
        #endregion

        /// <summary>
        /// Allocate a data block
        /// reuses previously allocated byte arrays when possible
        /// </summary>
        /// <param name="size">Size of byte array</param>
        /// <returns>Byte Array</returns>
        public static byte[] allocate(int size)
        {
            Stack<Byte[]> stack = safe_stack_index(size);
            lock (stack)
            {
                if (stack.Count > 0) return stack.Pop();
                return new Byte[size];
            }
        }

        /// <summary>
        /// Free the data block
        /// NOTE: None of the blocks are removed and will be reused
        /// if a block is allocated with the same size.
        /// </summary>
        /// <param name="data">Byte Array</param>
        public static void free(Byte [] data)
        {
            Stack<Byte[]> stack = safe_stack_index(data.Length);
            lock (stack)
            {
                stack.Push(data);
            }
        }
	}
}
