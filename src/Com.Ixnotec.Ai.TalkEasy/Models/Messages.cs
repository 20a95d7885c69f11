/*
 * Message types whose class identifies the event and whose generic argument fixes the payload
 * type. Each is a thin MessageBase subclass that only passes its payload to the base constructor,
 * so adding an event means adding another such subclass.
 */
using System.Collections.Generic;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public class NewDialogMessage : MessageBase<AIChatHistoryItem>
    {
        public NewDialogMessage(AIChatHistoryItem args) : base(args)
        {
        }
    }


    public class BookMarkStateChangedMessage : MessageBase<int>
    {
        public BookMarkStateChangedMessage(int args) : base(args)
        {
        }
    }

    public class BookReadingFinishMessage : MessageBase<int>
    {
        public BookReadingFinishMessage(int args) : base(args)
        {
        }
    }


    /// <summary>
    /// The payload is typed as object, so receivers get no typed data from this message.
    /// </summary>
    public class ResourceClearedMessage : MessageBase<object>
    {
        public ResourceClearedMessage(object args) : base(args)
        {
        }
    }

    public class VoiceSpeedChangedMessage:MessageBase<double>
    {
        public VoiceSpeedChangedMessage(double args) : base(args)
        {
        }
    }


    public class ChangeGoodsQtyMessage:MessageBase<int>
    {
        public ChangeGoodsQtyMessage(int args) : base(args)
        {
        }
    }

    /// <summary>
    /// The payload is a list, so one message can carry several ints at once.
    /// </summary>
    public class OrderStateChangedMessage : MessageBase<List<int>>
    {
        public OrderStateChangedMessage(List<int> args) : base(args)
        {
        }
    }


    public class RechargeSuccessMessage: MessageBase<UserRightInfo>
    {
        public RechargeSuccessMessage(UserRightInfo args) : base(args)
        {
        }
    }
}
