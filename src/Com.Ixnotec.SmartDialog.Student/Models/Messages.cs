/*
 * Typed message classes, each fixing the payload type of MessageBase and adding nothing else.
 * Several share an int payload, so the class, not the payload type, is what tells one message from
 * another.
 */
using System.Collections.Generic;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
  public class NewDialogMessage : MessageBase<AIChatHistoryItem>
  {
    public NewDialogMessage(AIChatHistoryItem args) : base(args) { }
  }

  public class BookMarkStateChangedMessage : MessageBase<int>
  {
    public BookMarkStateChangedMessage(int args) : base(args) { }
  }

  public class BookReadingFinishMessage : MessageBase<int>
  {
    public BookReadingFinishMessage(int args) : base(args) { }
  }

  public class ResourceClearedMessage : MessageBase<object>
  {
    public ResourceClearedMessage(object args) : base(args) { }
  }

  public class ChangeGoodsQtyMessage : MessageBase<int>
  {
    public ChangeGoodsQtyMessage(int args) : base(args) { }
  }

  public class OrderStateChangedMessage : MessageBase<List<int>>
  {
    /// <summary>
    /// The list is stored by reference, so later changes made by the sender show through Args.
    /// </summary>
    public OrderStateChangedMessage(List<int> args) : base(args) { }
  }

  public class RechargeSuccessMessage : MessageBase<UserRightInfo>
  {
    public RechargeSuccessMessage(UserRightInfo args) : base(args) { }
  }
}
