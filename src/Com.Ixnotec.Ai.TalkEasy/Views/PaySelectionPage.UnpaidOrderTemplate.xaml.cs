/*
 * Builds the data template that shows one unpaid order as stacked, bound labels followed by a list
 * of its goods.
 */
using Com.Ixnotec.Ai.TalkEasy.Models;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class PaySelectionPage
{
    /// <summary>
    /// 未支付订单的显示模板
    /// </summary>
    private static DataTemplate CreateUnpaidOrderTemplate()
    {
        // The factory runs for each templated item, so every order gets fresh views bound to its
        // own binding context.
        return new DataTemplate(() =>
        {
            var title = new Label();
            title.SetBinding(Label.TextProperty, nameof(UnpaidOderInfo.Title));

            var displayName = new Label();
            displayName.SetBinding(Label.TextProperty, nameof(UnpaidOderInfo.DisplayName));

            var account = new Label();
            account.SetBinding(Label.TextProperty, nameof(UnpaidOderInfo.Account));

            var createdTime = new Label();
            createdTime.SetBinding(Label.TextProperty, nameof(UnpaidOderInfo.LongDisplayCreatedTime));

            var goods = new CollectionView();
            // No item template is set, so goods entries use the collection view's default
            // rendering.
            goods.SetBinding(ItemsView.ItemsSourceProperty, nameof(UnpaidOderInfo.Goods));

            return new VerticalStackLayout
            {
                Children = { title, displayName, account, createdTime, goods }
            };
        });
    }
}
