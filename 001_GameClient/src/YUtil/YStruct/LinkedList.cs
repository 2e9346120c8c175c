/*
 * A singly linked list whose only state is a head reference to a chain of Node<T>. Length,
 * emptiness and clearing all work from that reference.
 */
using System;

namespace YUtil.YStruct
{
   
    /// <summary>
    /// 单链表
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class LinkedList<T> : IListDS<T>
    {
        /// <summary>
        /// Null means the list is empty. No count is stored, so GetLenght recomputes the length
        /// every call.
        /// </summary>
        private Node<T> head;

        /// <summary>
        /// 带头节点构造
        /// </summary>
        public LinkedList()
        {
            head = null;
        }

        public Node<T> Head
        {
            get { return head; }
            // Assigning Head replaces the whole chain, and any nodes reachable only from the old
            // head drop out of the list.
            set { head = value; }
        }

        /// <summary>
        /// 获取链表长度
        /// </summary>
        /// <returns></returns>
        public int GetLenght()
        {
            Node<T> node = head;
            int count = 0;
            // The walk takes time proportional to the length and ends at the first null Next, so a
            // cycle in the links would never terminate.
            while (node != null)
            {
                count++;
                node = node.Next;
            }

            return count;
        }

        public void Clear()
        {
            // Only the head reference is dropped, and nodes stay alive while anything else still
            // references them.
            head = null;
        }

        public bool IsEmpty()
        {
            return head == null;
        }

        /// <summary>
        /// There is no capacity limit, so the list is never reported as full.
        /// </summary>
        public bool IsFull() => false;

        public void Append(T item)
        {
            throw new NotImplementedException();
        }

        public void Insert(int i)
        {
            throw new NotImplementedException();
        }

        public T Delete(int i)
        {
            throw new NotImplementedException();
        }

        public T GetElem(int i)
        {
            throw new NotImplementedException();
        }

        public int Locate(T value)
        {
            throw new NotImplementedException();
        }
    }
}
