// Who left a trail.
public enum TrailType
{
    None,
    Player,
    Mouse,
    Rat,
    Scumsnout
}
