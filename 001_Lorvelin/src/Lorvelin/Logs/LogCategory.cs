/*
 * Kinds of log entry: event, network or transaction.
 */
namespace Lorvelin.GoalSystem
{
    public enum LogCategory
    {
        Event,
        Network,
        Transaction
    }
}
