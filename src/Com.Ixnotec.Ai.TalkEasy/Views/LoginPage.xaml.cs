/*
 * Builds the login screen entirely in code. InitializeComponent first registers the button styles
 * and two form styles in the page's Resources, then lays out a six-row grid holding a title, an
 * avatar, the login form, a footer with the agreement and version rows, and a busy indicator. The
 * form area switches between a verification-code form and a password form through a DataTrigger on
 * CurrentLoginType. All data flows through bindings to view model properties and commands, with a
 * few entry and click handlers attached alongside them. GetResource looks in the page's own
 * Resources first and then in the application's.
 */
using System;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Views;
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Com.Ixnotec.Ai.TalkEasy.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;

namespace Com.Ixnotec.Ai.TalkEasy.Views
{
    [NavigationPagePresentation]
    public partial class LoginPage : BasePage<LoginViewModel>
    {
        private LoginPage _page;
        private Grid baseView;
        /// <summary>
        /// The view whose Style is swapped by a trigger to show one of the two login forms.
        /// </summary>
        private ContentView _loginPageView;
        private HorizontalStackLayout horizontalStackLayout1;

        /// <summary>
        /// Steps run in a fixed order: the button styles are built first because both form builders
        /// take them as arguments, and each form grid is created once here and stored as the
        /// Content value of its style. _loginPageView starts with the verification-code style, and
        /// the trigger applies the account style only while CurrentLoginType equals "Password";
        /// when the value changes, the trigger's setter is undone and the default returns. While
        /// IsLoading is true the form fades to opacity 0, and the busy indicator covers rows 2 to 4
        /// over the avatar and form. Row 0 is fixed at 1 unit.
        /// </summary>
        private void InitializeComponent()
        {
            _page = this;

            var loginBtnStyle = new Style(typeof(AnimateImageButton));
            loginBtnStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
            loginBtnStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            loginBtnStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            loginBtnStyle.Setters.Add(new Setter { Property = ImageButton.AspectProperty, Value = Aspect.AspectFit });
            loginBtnStyle.Setters.Add(new Setter { Property = ImageButton.SourceProperty, Value = ImageSource.FromFile("loginbtn.png") });
            loginBtnStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            loginBtnStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 160d });
            loginBtnStyle.Setters.Add(new Setter { Property = ImageButton.CommandProperty, Value = new Binding("LoginCommand") });
            Resources.Add("_loginBtnStyle", loginBtnStyle);

            var sendCodeBtnStyle = new Style(typeof(Button));
            sendCodeBtnStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
            sendCodeBtnStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 10 });
            sendCodeBtnStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
            sendCodeBtnStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End });
            sendCodeBtnStyle.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = GetResource("Secondary") });
            sendCodeBtnStyle.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 2d });
            sendCodeBtnStyle.Setters.Add(new Setter { Property = Button.PaddingProperty, Value = new Thickness(10d, 5d) });
            sendCodeBtnStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.8 });
            sendCodeBtnStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = GetResource("Gray600") });
            sendCodeBtnStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = 13d });
            Resources.Add("_sendCodeBtnStyle", sendCodeBtnStyle);

            var accountLoginView = new Style(typeof(ContentView));
            accountLoginView.Setters.Add(new Setter { Property = ContentView.ContentProperty, Value = CreateAccountLoginGrid(loginBtnStyle) });
            Resources.Add("_accountLoginView", accountLoginView);

            var verificationCodeLoginView = new Style(typeof(ContentView));
            verificationCodeLoginView.Setters.Add(new Setter { Property = ContentView.ContentProperty, Value = CreateVerificationCodeLoginGrid(loginBtnStyle, sendCodeBtnStyle) });
            Resources.Add("_verificationCodeLoginView", verificationCodeLoginView);

            baseView = new Grid
            {
                Margin = new Thickness(0d),
                RowSpacing = 0d
            };
            baseView.RowDefinitions.Add(new RowDefinition(new GridLength(1d)));
            baseView.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            baseView.RowDefinitions.Add(new RowDefinition(new GridLength(3d, GridUnitType.Star)));
            baseView.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            baseView.RowDefinitions.Add(new RowDefinition(GridLength.Star));
            baseView.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

            var titleGrid = new Grid
            {
                Style = (Style)GetResource("_titleGridStyle")
            };
            Grid.SetRow(titleGrid, 1);
            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, new Binding("PageType"));
            titleLabel.Style = (Style)GetResource("_titleLabelStyle");
            titleGrid.Children.Add(titleLabel);
            baseView.Children.Add(titleGrid);

            var avatar = new ShapableAvatarView
            {
                WidthRequest = 100d,
                HeightRequest = 100d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(avatar, 2);
            avatar.SetValue(ShapableAvatarView.ShapeTypeProperty, AvatarViewShape.Ellipse);
            avatar.SetBinding(AvatarView.ImageSourceProperty, new Binding("AvatarUrl"));
            avatar.Stroke = Brush.Transparent;
            avatar.StrokeThickness = 1d;
            avatar.Margin = new Thickness(0d, 50d, 0d, 0d);
            baseView.Children.Add(avatar);

            _loginPageView = new ContentView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Style = verificationCodeLoginView,
                BackgroundColor = Colors.Transparent
            };
            Grid.SetRow(_loginPageView, 3);
            var passwordTypeTrigger = new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("CurrentLoginType"),
                Value = "Password"
            };
            passwordTypeTrigger.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = accountLoginView });
            _loginPageView.Triggers.Add(passwordTypeTrigger);
            var loadingTrigger = new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("IsLoading"),
                Value = "True"
            };
            loadingTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0d });
            _loginPageView.Triggers.Add(loadingTrigger);
            baseView.Children.Add(_loginPageView);

            var footerGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto)),
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = (Color)GetResource("Gray100"),
                Padding = new Thickness(15d)
            };
            Grid.SetRow(footerGrid, 5);

            horizontalStackLayout1 = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 2d,
                VerticalOptions = LayoutOptions.Center
            };

            var agreementCheckBox = new CheckBox
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 16d,
                HeightRequest = 16d
            };
            agreementCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("AcceptAgreement", BindingMode.TwoWay));
            agreementCheckBox.Color = (Color)GetResource("PrimaryWarning");
            horizontalStackLayout1.Children.Add(agreementCheckBox);

            horizontalStackLayout1.Children.Add(CreateAgreementLabel("已阅读并同意", "《服务协议》", "1"));
            horizontalStackLayout1.Children.Add(CreateAgreementLabel("和", "《隐私政策》", "2"));
            footerGrid.Children.Add(horizontalStackLayout1);

            var versionLabel = new Label();
            Grid.SetRow(versionLabel, 1);
            versionLabel.SetBinding(Label.TextProperty, new Binding("AppVersion"));
            versionLabel.Style = (Style)GetResource("_smallLabelStyle");
            versionLabel.TextColor = (Color)GetResource("Gray600");
            footerGrid.Children.Add(versionLabel);
            baseView.Children.Add(footerGrid);

            var busyIndicator = new SfBusyIndicator
            {
                Style = (Style)GetResource("SfBusyIndicatorStyle")
            };
            Grid.SetRow(busyIndicator, 2);
            Grid.SetRowSpan(busyIndicator, 3);
            busyIndicator.SetBinding(SfBusyIndicator.IsRunningProperty, new Binding("IsLoading"));
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));
            busyIndicator.SetValue(SfBusyIndicator.TitleProperty, "");
            baseView.Children.Add(busyIndicator);

            Content = baseView;
        }

        /// <summary>
        /// Returns the password form, placed on the rows from CreateLoginRows: phone in row 0,
        /// password in row 1, the reset link in row 2, row 3 left empty as a spacer, the login
        /// button in row 4 and the switch link in row 5.
        /// </summary>
        private Grid CreateAccountLoginGrid(Style loginBtnStyle)
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Fill,
                RowDefinitions = CreateLoginRows(),
                RowSpacing = 10d
            };

            var phone = new Entry
            {
                Style = (Style)GetResource("_entryDarkStyle"),
                Placeholder = "登录用手机号码",
                Keyboard = Keyboard.Telephone,
                ReturnType = ReturnType.Next
            };
            Grid.SetRow(phone, 0);
            phone.SetBinding(Entry.TextProperty, new Binding("Account", BindingMode.TwoWay));

            var passBox = new Entry
            {
                Style = (Style)GetResource("_entryDarkStyle"),
                Placeholder = "登录密码",
                ReturnType = ReturnType.Done,
                IsPassword = true
            };
            Grid.SetRow(passBox, 1);
            passBox.SetBinding(Entry.TextProperty, new Binding("Password", BindingMode.TwoWay));

            // Names passBox as the next element, so finishing the phone entry moves focus to the
            // password box.
            phone.SetValue(SetFocusOnEntryCompletedBehavior.NextElementProperty, passBox);
            phone.Focused += EntryFocused;
            phone.Unfocused += Phone_Unfocused;
            grid.Children.Add(phone);

            // Pressing Done on the password box runs PasswordCompleted; the verification form
            // reuses this handler for its code entry.
            passBox.Completed += PasswordCompleted;
            passBox.Focused += EntryFocused;
            grid.Children.Add(passBox);

            // The underlines share rows 0 and 1 with their entries and are added after them, so
            // they come later in the child order.
            var phoneUnderline = new BoxView { Style = (Style)GetResource("_entryUnderlineBoxStyle") };
            Grid.SetRow(phoneUnderline, 0);
            grid.Children.Add(phoneUnderline);

            var passUnderline = new BoxView { Style = (Style)GetResource("_entryUnderlineBoxStyle") };
            Grid.SetRow(passUnderline, 1);
            grid.Children.Add(passUnderline);

            var forgotLabel = new Label
            {
                Text = "忘记密码?",
                Style = (Style)GetResource("_smallLabelStyle"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                TextColor = (Color)GetResource("PrimaryWarning")
            };
            Grid.SetRow(forgotLabel, 2);
            var resetTap = new TapGestureRecognizer();
            resetTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ResetPasswordCommand"));
            forgotLabel.GestureRecognizers.Add(resetTap);
            grid.Children.Add(forgotLabel);

            // The style binds Command to LoginCommand, so one tap runs both that command and
            // LoginClicked.
            var loginButton = new AnimateImageButton { Style = loginBtnStyle };
            Grid.SetRow(loginButton, 4);
            loginButton.Clicked += LoginClicked;
            grid.Children.Add(loginButton);

            var switchLabel = new Label
            {
                Text = "验证码登录",
                Style = (Style)GetResource("_smallLabelStyle"),
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(switchLabel, 5);
            // The parameter tells SwitchLoginTypeCommand which form to show; the other form sends
            // "Password", which is the value the page's DataTrigger tests.
            var switchTap = new TapGestureRecognizer { CommandParameter = "VerifyCode" };
            switchTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SwitchLoginTypeCommand"));
            switchLabel.GestureRecognizers.Add(switchTap);
            grid.Children.Add(switchLabel);

            return grid;
        }

        /// <summary>
        /// Returns the verification-code form. Unlike the password form, its phone and code inputs
        /// sit in a nested inputGrid spanning rows 0 and 1, with its own two 50-unit rows and
        /// 10-unit spacing. The code row is a 200-wide grid: the entry fills the star column and
        /// the send button takes the auto column.
        /// </summary>
        private Grid CreateVerificationCodeLoginGrid(Style loginBtnStyle, Style sendCodeBtnStyle)
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Fill,
                RowDefinitions = CreateLoginRows(),
                RowSpacing = 5d
            };

            var inputGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(new RowDefinition(new GridLength(50d)), new RowDefinition(new GridLength(50d))),
                HorizontalOptions = LayoutOptions.Center,
                RowSpacing = 10d
            };
            Grid.SetRowSpan(inputGrid, 2);

            var phoneUnderline = new BoxView { Style = (Style)GetResource("_entryUnderlineBoxStyle") };
            Grid.SetRow(phoneUnderline, 0);
            inputGrid.Children.Add(phoneUnderline);

            var phone = new Entry
            {
                Style = (Style)GetResource("_entryDarkStyle"),
                Placeholder = "登录用手机号码",
                Keyboard = Keyboard.Telephone,
                ReturnType = ReturnType.Next
            };
            Grid.SetRow(phone, 0);
            phone.SetBinding(Entry.TextProperty, new Binding("Account", BindingMode.TwoWay));

            var codeGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto)),
                WidthRequest = 200d,
                ColumnSpacing = 5d
            };
            Grid.SetRow(codeGrid, 1);

            // This underline gets no row or column, so it sits in cell 0,0 under the code entry
            // and uses the base underline style.
            var codeUnderline = new BoxView { Style = (Style)GetResource("_entryUnderlineBoxStyleBase") };
            codeGrid.Children.Add(codeUnderline);

            var txtVerify = new Entry
            {
                Style = (Style)GetResource("_entryDarkStyle"),
                Placeholder = "验证码",
                WidthRequest = 100d,
                Keyboard = Keyboard.Numeric
            };
            txtVerify.SetBinding(Entry.TextProperty, new Binding("LoginCode", BindingMode.TwoWay));
            txtVerify.Completed += PasswordCompleted;
            txtVerify.Focused += EntryFocused;

            // Finishing the phone entry moves focus to the code box instead of a password box.
            phone.SetValue(SetFocusOnEntryCompletedBehavior.NextElementProperty, txtVerify);
            phone.Focused += EntryFocused;
            phone.Unfocused += Phone_Unfocused;
            inputGrid.Children.Add(phone);

            codeGrid.Children.Add(txtVerify);

            var sendCodeButton = new Button { Style = sendCodeBtnStyle };
            Grid.SetColumn(sendCodeButton, 1);
            sendCodeButton.SetBinding(Button.TextProperty, new Binding("CodeButtonText"));
            sendCodeButton.SetBinding(Button.CommandProperty, new Binding("SendCodeCommand"));
            // The button is disabled while CanSendCode is false, and the trigger also dims it to
            // opacity 0.6, so the countdown text in CodeButtonText stays readable but looks
            // inactive.
            sendCodeButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanSendCode"));
            // Clicking runs LoginClicked along with the bound SendCodeCommand.
            sendCodeButton.Clicked += LoginClicked;
            var disabledTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("CanSendCode"),
                Value = "False"
            };
            disabledTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.6 });
            sendCodeButton.Triggers.Add(disabledTrigger);
            codeGrid.Children.Add(sendCodeButton);

            inputGrid.Children.Add(codeGrid);
            grid.Children.Add(inputGrid);

            var hintLabel = new Label
            {
                Text = "未注册的手机号会自动注册为新账号",
                Style = (Style)GetResource("_smallLabelStyle"),
                VerticalOptions = LayoutOptions.End
            };
            // Row 2 holds the note on automatic sign-up, and row 3 stays empty as in the password
            // form.
            Grid.SetRow(hintLabel, 2);
            grid.Children.Add(hintLabel);

            var loginButton = new AnimateImageButton { Style = loginBtnStyle };
            Grid.SetRow(loginButton, 4);
            loginButton.Clicked += LoginClicked;
            grid.Children.Add(loginButton);

            var switchLabel = new Label
            {
                Text = "密码登录",
                Style = (Style)GetResource("_smallLabelStyle")
            };
            Grid.SetRow(switchLabel, 5);
            var switchTap = new TapGestureRecognizer { CommandParameter = "Password" };
            switchTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SwitchLoginTypeCommand"));
            switchLabel.GestureRecognizers.Add(switchTap);
            grid.Children.Add(switchLabel);

            return grid;
        }

        /// <summary>
        /// Heights are 50, 50, 30, 45, 50 and 50, 275 units in total. With 10-unit spacing the
        /// password form is 325 tall, and with 5-unit spacing the code form is 300. A new
        /// collection is made on each call so that each grid gets its own row definitions.
        /// </summary>
        private static RowDefinitionCollection CreateLoginRows()
        {
            return new RowDefinitionCollection(
                new RowDefinition(new GridLength(50d)),
                new RowDefinition(new GridLength(50d)),
                new RowDefinition(new GridLength(30d)),
                new RowDefinition(new GridLength(45d)),
                new RowDefinition(new GridLength(50d)),
                new RowDefinition(new GridLength(50d)));
        }

        /// <summary>
        /// Builds one tappable piece of the agreement line: the prefix in Gray900 and the
        /// underlined document name in PrimaryWarning. Tapping anywhere on the label sends
        /// documentId to AgreementCommand; the page passes "1" for the first document and "2" for
        /// the second.
        /// </summary>
        private Label CreateAgreementLabel(string prefix, string documentName, string documentId)
        {
            var label = new Label
            {
                Style = (Style)GetResource("_smallLabelStyle")
            };
            var tap = new TapGestureRecognizer { CommandParameter = documentId };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AgreementCommand"));
            label.GestureRecognizers.Add(tap);

            var text = new FormattedString();
            text.Spans.Add(new Span
            {
                TextColor = (Color)GetResource("Gray900"),
                Text = prefix
            });
            text.Spans.Add(new Span
            {
                TextColor = (Color)GetResource("PrimaryWarning"),
                Text = documentName,
                TextDecorations = TextDecorations.Underline
            });
            label.FormattedText = text;
            return label;
        }

        /// <summary>
        /// Page resources win over application resources with the same key, so the two styles
        /// registered here take precedence. A key found in neither place returns null, and this
        /// also happens when Application.Current is not set.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
