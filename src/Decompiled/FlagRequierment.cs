using System;

// A condition on a level or persistent flag, evaluated by LevelManager.EvaluateLevelFlagRequirement.
[Serializable]
public class FlagRequierment
{
    public enum FlagType
    {
        Level,
        Persistent
    }

    public enum ComparisonType
    {
        Equals,
        NotEquals,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        IsTrue,
        IsFalse
    }

    public FlagType flagType;
    public string key;
    public ComparisonType comparisonType;
    public int value;
}
