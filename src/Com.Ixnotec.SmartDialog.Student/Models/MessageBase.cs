/*
 * Immutable wrapper holding one payload, which is set only through the constructor.
 */
namespace Com.Ixnotec.SmartDialog.Student.Models
{
  public class MessageBase<TArgs>
  {
    public virtual TArgs Args { get; }

    public MessageBase(TArgs args) => Args = args;
  }
}
