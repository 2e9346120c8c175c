namespace GameClient
{
    /// <summary>
    /// The "state" a server answer may carry (a number or the name); a missing state reads as
    /// Success.
    /// </summary>
    public enum ENetECode
    {
        Success = 0,
        /// <summary>
        /// Binding the account failed; "data" lists the account's binds.
        /// </summary>
        BindError = 1,
        /// <summary>
        /// The account already has data; "data" is offered to the player to choose from.
        /// </summary>
        BindTip = 2,
        /// <summary>
        /// The pass card is locked; the request's callback is not run.
        /// </summary>
        PassLocked = 3,
    }
}
