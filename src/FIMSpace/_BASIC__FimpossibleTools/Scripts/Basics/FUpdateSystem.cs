/*
 * Names Unity's three callbacks, Update, LateUpdate and FixedUpdate, as selectable clock choices.
 */
namespace FIMSpace.Basics
{
    public enum EFUpdateClock { Update, LateUpdate, FixedUpdate }
}
