namespace GALVAFEN.DataRecords
{
    /// <summary>
    /// Byte-sized; 255 marks unknown, leaving 0 and 1 as the real states.
    /// </summary>
    public enum PowerLineStatus : byte
    {
        // Summary: The system is offline.
        Offline = 0,
        //
        // Summary: The system is online.
        Online = 1,
        //
        // Summary: Power status is unknown.
        Unknown = 255,
    }

}
