// How an activatable changes a boolean state.
public enum BooleanStateChange
{
    True,
    False,
    Toggle
}
