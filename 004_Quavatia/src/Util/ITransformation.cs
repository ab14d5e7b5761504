/*
 * A mapping from one double to another, plus an IsWellDefined flag.
 */
namespace Quavatia.Util
{
    public interface ITransformation
    {
        bool IsWellDefined { get; }

        double Transform(double num);
    }
}
