namespace GameClient
{
    /// <summary>
    /// Theme of the pass (column "TicketType" of GoldenTicket, and the server's "type"); 1 is the
    /// default. The tips dialog shows theme (number - 1).
    /// </summary>
    public enum GoldenTicketType
    {
        Box = 1,
        Merge = 2,
        Order = 3,
    }
}
