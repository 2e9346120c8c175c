/// <summary>
/// Holds shared static client events for jigsaw cell dragging (begin, during, end, cancel), shadow
/// refresh, red point updates and main board page changes. Each is created once and is read-only,
/// so classes that subscribe and classes that trigger all use the same instance.
/// </summary>
public class EventManager
{
    public static readonly GameClient.ClientEvent JigsawItem_OnCellDragBegin = new GameClient.ClientEvent();
    public static readonly GameClient.ClientEvent JigsawItem_OnCellDraging = new GameClient.ClientEvent();
    public static readonly GameClient.ClientEvent JigsawItem_OnCellDragEnd = new GameClient.ClientEvent();
    public static readonly GameClient.ClientEvent JigsawItem_OnCellDragCancel = new GameClient.ClientEvent();
    public static readonly GameClient.ClientEvent jigsawItem_ShadownRefresh = new GameClient.ClientEvent();
    public static readonly GameClient.ClientEvent RedPointUpdate = new GameClient.ClientEvent();
    public static readonly GameClient.ClientEvent MainBoardPageChange = new GameClient.ClientEvent();
}
