// The timeline skip behaviour under its older name: skipping a cutscene raises FadeTimelineFrameBehaviour.skippedTimeline.
public class SkipTimelineBehaviour : FadeTimelineFrameBehaviour
{
}
