/*
 * Generic message that stores its constructor argument as a read-only, overridable Args.
 */
namespace Com.Ixnotec.Ai.TalkEasy.Models;

public class MessageBase<TArgs>(TArgs args)
{
    public virtual TArgs Args { get; } = args;
}
