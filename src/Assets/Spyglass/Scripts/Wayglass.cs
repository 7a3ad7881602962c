// The scout's wayglass: the Spyglass under its later name, read as wayglassActive.
public class Wayglass : Spyglass
{
    public bool wayglassActive
    {
        get { return spyglassActive; }
    }
}
