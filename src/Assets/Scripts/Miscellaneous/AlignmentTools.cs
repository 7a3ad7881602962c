// The settings of an AlignmentSubject.
public static class AlignmentTools
{
    public enum AlignmentMode
    {
        None
    }

    public enum RotationMode
    {
        None
    }

    public enum Direction
    {
        None
    }
}
