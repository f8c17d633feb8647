/// Ids of the server's string table messages (shown as GAME_<id>) that the client acts on.
public static class UIStringTable
{
    public const int UITable_Blackmailed = 11;
}
