/*
 * Exposes one read-only byte sub-command value for each implementer.
 */
namespace TorsaLin.Forward
{
    public interface IChildForward
    {
        byte ChildCmd { get; }
    }
}
