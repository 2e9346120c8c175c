/*
 * A mutable singly linked node that holds a value and a reference to its successor. The
 * constructors cover each mix of value and successor, and whatever is omitted stays at default or
 * null.
 */
namespace YUtil.YStruct
{
    public class Node<T>
    {
        private T data;
        private Node<T> next;

        public Node()
        {
            data = default(T);
            next = null;
        }

        public Node(T value)
        {
            this.data = value;
            next = null;
        }

        public Node(T value, Node<T> next)
        {
            this.data = value;
            this.next = next;
        }

        /// <summary>
        /// Data is not assigned here, so it keeps the field's default(T).
        /// </summary>
        public Node(Node<T> next)
        {
            this.next = next;
        }

        public T Data
        {
            get { return data; }
            set { data = value; }
        }

        public Node<T> Next
        {
            get { return next; }
            set { next = value; }
        }
    }
}
