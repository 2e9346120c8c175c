/*
 * Drag phases for a scroll view; DragDispatchType stays internal to its assembly.
 */
namespace UI
{
    public enum EScrollDragType
    {
        Start,
        Stay,
        End
    }

    internal enum DragDispatchType
    {
        None,
        HDrag,
        VDrag
    }
}
