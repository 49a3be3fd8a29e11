/*
 * Logging contract with two levels, debug and error, taking plain strings.
 */
namespace Libs.PraxisLogger
{
    public interface IPraxisLogger
    {
        void Debug(string message);

        void Error(string message);
    }
}
