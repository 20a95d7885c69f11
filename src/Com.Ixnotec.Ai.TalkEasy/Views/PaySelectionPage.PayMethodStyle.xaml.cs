/*
 * Sets up the page for choosing a payment method and styles each payment option. The constructor
 * gives the page a view model with its title, then looks up the server factory and creates a trade
 * service. InitPayStyle picks an icon from the item's pay type and platform and sets a white
 * background. When the item accepts a command, it attaches one that recolours the Polymerization
 * and GoodsItem entries in payList by whether each is open.
 */
using Com.Ixnotec.Ai.TalkEasy.Business;
using Com.Ixnotec.Ai.TalkEasy.Controls.Popup;
using Com.Ixnotec.Ai.TalkEasy.Enums;
using Com.Ixnotec.Ai.TalkEasy.Extensions;
using Com.Ixnotec.Ai.TalkEasy.Interfaces;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Models.Params.Trade;
using Com.Ixnotec.Ai.TalkEasy.Models.Requests;
using Com.Ixnotec.Ai.TalkEasy.Models.Requests.HttpMessages;
using Com.Ixnotec.Ai.TalkEasy.Models.Results.Trade;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Warehouse.Ai.Wavenis.Helpers;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class PaySelectionPage : BasePage<PaySelectionViewModel>
{
    public PaySelectionPage()
    {
        try
        {
            InitializeComponent();
            // One instance serves as both BindingContext and ViewModel, so bindings and page code
            // share the same object.
            BindingContext = ViewModel = new PaySelectionViewModel
            {
                PageTitle = "开通会员"
            };
            _serverFactory = DependencyService.Get<IServerFactory>();
            _tradeService = new TradeService();
        }
        catch (Exception ex)
        {

        }
    }

    private void InitPayStyle(Polymerization item)
    {
        if (item.PayType.IEqualsIgnoreCase("wx"))
        {
            // An icon is assigned only when the platform matches android; otherwise Icon keeps
            // whatever value it already had.
            if (item.Platform.IEqualsIgnoreCase("android"))
            {
                item.Icon = "weixin.svg";
            }
        }
        if (item.PayType.IEqualsIgnoreCase("alipay"))
        {
            if (item.Platform.IEqualsIgnoreCase("android"))
            {
                item.Icon = "alipay.svg";
            }
        }
        // Every item starts white whatever its type; running the command later replaces this with
        // a theme resource.
        item.BackColor = "#FFFFFF";
        if (item is IActionItemCommand actionItem)
        {
            actionItem.Command = new Command<string>((id) =>
            {
                foreach (var item in payList)
                {
                    var backColor = this.Resources["CMBackColor"];
                    if (item is Polymerization polymerization)
                    {
                        // Open entries get CMBackColor and closed ones CMTransparent. The resource
                        // object is converted to a string because BackColor holds text.
                        if (polymerization.IsOpen)
                            backColor = this.Resources["CMBackColor"];
                        else
                            backColor = this.Resources["CMTransparent"];
                        polymerization.BackColor = backColor.ToString();
                    }
                    else if (item is GoodsItem goodsItem)
                    {
                        if (goodsItem.IsOpen)
                            backColor = this.Resources["CMBackColor"];
                        else
                            backColor = this.Resources["CMTransparent"];
                        goodsItem.BackColor = backColor.ToString();
                    }
                }
            });
        }
    }
    private IServerFactory _serverFactory;
    private TradeService _tradeService;
    private int chapter = 1;
    private IEnumerable<IDictionary<string, object>> payList;
}
