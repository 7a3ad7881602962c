// The kinds of document the player collects.
public enum DocumentType
{
    All,
    Lore,
    Mail,
    Memoir,
    Recipe,
    Riddle
}
