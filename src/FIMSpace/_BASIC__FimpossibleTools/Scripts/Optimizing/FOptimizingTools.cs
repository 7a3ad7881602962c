/*
 * Declares five distance bands, ordered nearest to farthest, and four optimizing method choices.
 */
namespace FIMSpace.FOptimizing
{
    public enum FEOptimizingDistance { Nearest, Near, MidFar, Far, Farthest }

    public enum FEOptimizingMethod { Static, Dynamic, Effective, TriggerBased }
}
