// The earlier acts' document record, as their saves hold it: its kinds are numbered as DocumentType's, so a saved "documentType" compares with either.
public static class Document
{
    public enum DocumentType
    {
        ALL,
        LORE,
        MAIL,
        MEMOIR,
        RECIPE,
        RIDDLE
    }
}
